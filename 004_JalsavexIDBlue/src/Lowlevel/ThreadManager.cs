/*
 * Runs three worker threads, CManager.SerialThreadRX, CManager.SerialThreadTX and
 * _drv.CheckForAsyncEvents, and stops them cooperatively. StartProcessing clears the stop flag and
 * the stop count before starting any thread. StopProcessing sets StopThread, then waits until
 * RegisterStop has been called three times. The flag, the count, the event sink and the invoker
 * are all read and written under a lock on this instance.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Lowlevel
{
    internal class ThreadManager
    {
        internal const int THREAD_SLEEP_DELAY = 1;
        private const int THREAD_CLOSE_WAIT = 50;

        private bool _guard;

        internal bool StopThread
        {
            get
            {
                bool b;
                lock (this)
                    b = _guard;
                return b;
            }
            set
            {
                lock (this)
                    _guard = value;
            }
        }
        public IAsyncEvents EventSink
        {
            get
            {
                IAsyncEvents b;
                lock (this)
                    b = es;
                return b;
            }
        }

        public Control Invoker
        {
            get
            {
                Control b;
                lock (this)
                    b = _invoker;
                return b;
            }
        }

        /// <summary>
        /// The increment runs as one step under the same lock as the counter, so two workers
        /// stopping at the same moment are each counted.
        /// </summary>
        internal void RegisterStop()
        {
            lock (this)
                _nThreadsStopped++;
        }

        /// <summary>
        /// Count of RegisterStop calls since the last StartProcessing; StopProcessing compares it
        /// with NUM_THREADS.
        /// </summary>
        private int _nThreadsStopped;

        private int nThreadsStopped
        {
            get
            {
                int val;
                lock (this)
                    val = _nThreadsStopped;
                return val;
            }
            set
            {
                lock (this)
                    _nThreadsStopped = value;
            }
        }

        /// <summary>
        /// Must equal the number of entries StartProcessing fills, since StopProcessing waits for
        /// this many RegisterStop calls.
        /// </summary>
        private const int NUM_THREADS = 3;
        private IDBlueDriver _drv;
        private CommManager CManager;
        private IAsyncEvents es;

        private Thread[] threads = new Thread[NUM_THREADS];
        private string[] threadNames = new string[NUM_THREADS];
        private ThreadStart[] functions = new ThreadStart[NUM_THREADS];
        private Control _invoker;

        public ThreadManager(Control invoker, IDBlueDriver drv, CommManager comm, IAsyncEvents eventSink)
        {
            _invoker = invoker;
            _drv = drv;
            CManager = comm;
            es = eventSink;
        }

        private bool _bStopAsync;
        private bool bStopAsync
        {
            get
            {
                bool b;
                lock (this)
                    b = _bStopAsync;
                return b;
            }
            set
            {
                lock (this)
                    _bStopAsync = value;
            }
        }
        public bool StartProcessing()
        {
            // Both resets come before any thread starts, so a leftover flag or count from an
            // earlier run cannot end the new threads or the next wait early.
            StopThread = false;
            nThreadsStopped = 0;
            threadNames[0] = "IDBlue_00";
            functions[0] = new ThreadStart(CManager.SerialThreadRX);
            threadNames[1] = "IDBlue_01";
            functions[1] = new ThreadStart(CManager.SerialThreadTX);
            threadNames[2] = "IDBlue_02";
            functions[2] = new ThreadStart(_drv.CheckForAsyncEvents);

            // All threads are created first and started afterwards, in index order 0, 1, 2.
            for (int i = 0; i < threadNames.Length; i++)
            {
                threads[i] = new Thread(functions[i]);
            }

            foreach (Thread t in threads)
                t.Start();

            return true;
        }

        public bool StopProcessing()
        {
            try
            {
                StopThread = true;
                // Has no time limit: if fewer than three RegisterStop calls arrive, this loop
                // keeps sleeping 50 ms at a time.
                while (nThreadsStopped < NUM_THREADS)
                    Thread.Sleep(THREAD_CLOSE_WAIT);

            }
            catch (Exception e)
            {
                e.ToString();
            }
            return false;
        }
    }
}
