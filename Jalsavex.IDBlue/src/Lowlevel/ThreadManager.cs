/*
 * Runs the driver's background work on three threads: serial receive and transmit from
 * CommManager, and the driver's async-event check. Stopping is cooperative: StopProcessing sets
 * the shared StopThread flag, then waits until RegisterStop has been called once per thread. The
 * flag and the counter are read and written under a lock on this instance because the workers
 * reach them from their own threads.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Commands.Responses;


namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Summary description for ThreadManager.
	/// </summary>
	class ThreadManager
	{
		
		internal const int THREAD_SLEEP_DELAY = 1;
		private const int THREAD_CLOSE_WAIT   = 50;
		private const int NUM_THREADS         = 3;

		private bool _guard;

		// synchronized.
		internal bool StopThread
		{
			get
			{
				lock(this) {
					return _guard;
				}
			}
			set
			{
				lock(this) {
					_guard = value;
				}
			}
		}

		public IAsyncEvents EventSink 
		{
			get
			{
				lock(this) {
					return es;
				}
			}
		}

		public Control Invoker
		{
			get
			{
				lock(this) {
					return _invoker;
				}
			}
		}

		internal void RegisterStop() 
		{
			lock(this) {
				_nThreadsStopped++;
			}
		}

		// synchronized
		private int nThreadsStopped
		{
			get
			{
				lock(this) {
					return _nThreadsStopped;
				}
			}
			set
			{
				lock(this) {
					_nThreadsStopped = value;
				}
			}
		}
		
		private Thread[] threads                       = new Thread[NUM_THREADS];
		private string[] threadNames                   = new string[NUM_THREADS];
		private ThreadStart[] functions                = new ThreadStart[NUM_THREADS];
		private int _nThreadsStopped = 0;
		private IDBlueDriver _drv = null;
		private CommManager CManager = null;
		private IAsyncEvents es = null;
		private Control _invoker = null;
		private bool _bStopAsync = false;
		
		public ThreadManager(Control invoker, IDBlueDriver drv, CommManager comm, IAsyncEvents eventSink)
		{
			_invoker = invoker;
			_drv = drv;
			CManager = comm;
			es = eventSink;
		}
		
		//synchronized
		private bool bStopAsync
		{
			get
			{
				lock(this) {
					return _bStopAsync;
				}
			}
			set
			{
				lock(this) {
					_bStopAsync = value;
				}
			}
		}
		
		public bool StartProcessing()
		{
			// The flag and the stop counter are reset before any thread starts, so a restart does
			// not see the previous run's stop state.
			_guard = false;
			nThreadsStopped = 0;
			
			// start up all of the required threads
			threadNames[0] = "IDBlue_00";
			functions[0]   = new ThreadStart(CManager.SerialThreadRX);
			
			threadNames[1] = "IDBlue_01";
			functions[1]   = new ThreadStart(CManager.SerialThreadTX);
			
			threadNames[2] = "IDBlue_02";
			functions[2]   = new ThreadStart(_drv.CheckForAsyncEvents);
			
			// Every thread is created before any of them starts.
			for (int i = 0; i < threadNames.Length; i++)
			{
				threads[i] = new Thread(functions[i]);
			}

			foreach (Thread t in threads) 
			{
				t.Start();
			}
			return true;
		}
		
		public bool StopProcessing() 
		{
			try 
			{
				StopThread = true;
				// not too elegant but works.
				while (nThreadsStopped < NUM_THREADS)
				{
					Thread.Sleep(THREAD_CLOSE_WAIT);
				}
			}
			catch (Exception e) { e.ToString(); }
			
			return false;
		}
	}
}
