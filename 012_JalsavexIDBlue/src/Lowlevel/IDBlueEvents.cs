using System;
using System.Threading;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Starts and stops the driver's worker threads.
	/// </summary>
	internal class ThreadManager
	{
        internal const int THREAD_SLEEP_DELAY = 1;
        private const int THREAD_CLOSE_WAIT = 50;

        private const int NUM_THREADS = 3;

        private bool _guard = false;
        /// <summary>
        /// Polled by all three worker threads; each reads and write takes a lock on this instance.
        /// </summary>
        internal bool StopThread { get { lock (this) { return _guard; } }  set { lock (this) { _guard = value; } } }

        private int _nThreadsStopped = 0;
		private int nThreadsStopped { get { lock (this) { return _nThreadsStopped; } }  set {lock (this) { _nThreadsStopped = value; } } }

		/// <summary>
		/// Each worker calls this once on exit; StopProcessing waits until the count reaches
		/// NUM_THREADS.
		/// </summary>
		internal void RegisterStop() { lock (this) { _nThreadsStopped++; } } 

		private IDBlueDriver _drv = null;
		private CommManager CManager = null;
		public IAsyncEvents EventSink { get { lock (this) { return es; } } }
		IAsyncEvents es = null;
        private System.Windows.Forms.Control _invoker;
        public System.Windows.Forms.Control Invoker { get { lock (this) { return _invoker; } } }
        
        Thread[] threads = new Thread[NUM_THREADS];
		string[] threadNames = new string[NUM_THREADS];
		ThreadStart[] functions = new ThreadStart[NUM_THREADS];

        public ThreadManager(System.Windows.Forms.Control invoker, IDBlueDriver drv, CommManager comm, IAsyncEvents eventSink)
		{
            _invoker = invoker;
			_drv = drv;
			CManager = comm;
			es = eventSink;
		}

        private bool _bStopAsync = false;
        private bool bStopAsync { get { lock (this) { return _bStopAsync; } } set { lock (this) { _bStopAsync = value; } } }

		/// <summary>
		/// The three entries fill the arrays, which are sized NUM_THREADS; all are background
		/// threads so they do not keep the process alive.
		/// </summary>
		public bool StartProcessing()
		{
			// Start the RX, TX and async event threads

            StopThread = false;

			threadNames[0] = "IDBlue_00";
			functions[0] = new ThreadStart(CManager.SerialThreadRX);

			threadNames[1] = "IDBlue_01";
			functions[1] = new ThreadStart(CManager.SerialThreadTX);

			threadNames[2] = "IDBlue_02";
			functions[2] = new ThreadStart(_drv.CheckForAsyncEvents);

			for (int i = 0; i < threadNames.Length; i++)
			{
				threads[i] = new Thread(functions[i]);
				threads[i].Name = threadNames[i];
				threads[i].IsBackground = true;
			}

            // All threads are created before any is started, so a failure during setup starts none
            // of them.
            foreach (Thread thread in threads)
            {
                thread.Start();
            }

			return true;
		}

		/// <summary>
		/// Waits with no timeout, so it returns only after every worker has called RegisterStop; it
		/// always returns false.
		/// </summary>
		public bool StopProcessing()
		{
			try
			{
				// Signal the threads to exit

				StopThread = true;

				// Block while the threads spin down

				while (nThreadsStopped < NUM_THREADS)
				{
					Thread.Sleep(THREAD_CLOSE_WAIT);
				}

			}
			catch (Exception e)
			{
                e.ToString();
			}
			return false;
		}
	}

    internal class SyncedCommandBuffer
    {
        public bool CommandSent
        {
            get
            {
                return _commandSent;
            }
            set
            {
                _commandSent = value;
            }
        }
        private bool _commandSent = false;	

        private bool stop			= false;
        private bool stopped		= false;
		private const int TransmitTimeout = 8000;

        private bool buttonPressed;
        private ConnectedOpMode accessMode;
        public System.Collections.Queue cmds = new System.Collections.Queue();
        private System.Collections.Queue reply = new System.Collections.Queue();

		Jalsavex.IDBlue.Common.Utils.Logging log = null;

		public SyncedCommandBuffer() 
        {
			log = Jalsavex.IDBlue.Common.Utils.Logging.Instance;
		}

        object objStop = new object();
        object objStopped = new object();
        object buttonPressedObj = new object();
        object accessModeObj = new object();

        private object mediaIdObj = new object();

        string mId;
        public string mediaId
        {
            get
            {
                lock (mediaIdObj)
                {
                    return mId;
                }
            }

            set
            {
                lock (mediaIdObj)
                {
                    mId = value;
                }
            }
        }
        public ConnectedOpMode AccessMode  
        {  
            get  
            { 
                lock (accessModeObj) 
                {
                    return accessMode;
                }
            }

            set
            {
                lock (accessModeObj)
                {
                    accessMode = value;
                }
            }
        }
		
        public bool ButtonPressed  {  get  { lock (buttonPressedObj) {return buttonPressed;} }  set  {lock(buttonPressedObj) { buttonPressed  = value; } } }

        /// <summary>
        /// Stale replies are cleared first so the next reply belongs to this command; a waiting
        /// bootloader reply is kept.
        /// </summary>
        public void PushCmd(Command cmd)
        {
            // Flush the reply queue

            FlushReply();

            // The command queue is sized at 1 item,
            // block in a loop until the item is picked up for TX On the
            // TX thread

            // Clear the flag and wait until TxThread sets it

            CommandSent = false;

            // Enqueue is locked on SyncRoot, as PopCmd locks it.
            lock (cmds.SyncRoot)
            {
                cmds.Enqueue(cmd);
            }

            // Wait until the command is picked up or the transmit
            // timeout expires

            DateTime tEnd = DateTime.Now;

            // Returns after the TX thread sets CommandSent or after about 8 seconds; on timeout
            // the command stays queued and the caller is not told.
            bool bWaiting = true;
            while (bWaiting)
            {
                // If the TX thread pops the command request, 
                // it will set this flag.

                if (CommandSent)
                {
                    // Return from the blocked Push thread

                    return;
                }

                // tEnd is the start time, so this is the elapsed time since queuing.
                TimeSpan t = DateTime.Now.Subtract(tEnd);

                if (t.TotalMilliseconds  > TransmitTimeout)
                {
                    bWaiting = false;
                }

                Thread.Sleep(50);
            }
        }

        public Command PopCmd()
        {
            Command cmd = null;

            lock(cmds.SyncRoot)
            {
                if (cmds.Count > 0)
                {
                    cmd = (Command) cmds.Dequeue();
                }
            }
            return cmd;
        }


        // Push and pop from the replyQueue
        public void PushReply(Common.Commands.Responses.Response rep)
        {
            // Holds at most one reply: a newer reply replaces any unread one.
            lock (reply.SyncRoot)
            {
                // Just in case the commands are being sent too quickly, flush the
                // buffer so that the reply will match whatever command is querying
                // the reply buffer

                if (reply.Count > 0)
                {
                    reply.Clear();
                }
                reply.Enqueue(rep);
            }
        }

		// Take the pending reply, if any.
		public Common.Commands.Responses.Response PopReply()
		{
			Common.Commands.Responses.Response rep = null;
			lock (reply.SyncRoot)
			{
				if (reply.Count > 0)
				{
					rep = (Common.Commands.Responses.Response) reply.Dequeue();
				}
			}
			return rep;
		}

        public void FlushReply()
        {
            // Flush the reply queues. Bootload is unaffected.

            Common.Commands.Responses.Response resp = null;

            lock(reply.SyncRoot)
            {
                // Only the first reply with Bootloader status is kept; every other reply is
                // dropped.
                foreach (Common.Commands.Responses.Response r in reply)
                {
                    if (r.Status == CommandStatus.Bootloader)
                    {
                        resp = r;
                        break;
                    }
                }
                reply.Clear();
                if (resp != null)
                {
                    reply.Enqueue(resp);
                }
            }
        }

		public bool Stop 
		{ 
			get { lock (this.objStop) { return stop;	} }
			set { lock (this.objStop) { stop   = value; } }
		}

		public bool Stopped 
		{ 
			get  { lock (this.objStopped) { return stopped;	} }
			set  { lock (this.objStopped) { stopped = value;} }
		}
	}

	internal class Command
	{
		/// <summary>
		/// Raw packet bytes to send; the array is stored, not copied.
		/// </summary>
		public byte[] Data;

		public Command() {}

		public Command(byte[] d) 
		{
			Data = d;
		}
	}
}
