/*
 * Watches for the device resuming from suspend and raises PowerResumed when it does. PM declares
 * the coredll calls. MSGQUEUEOPTIONS is the settings block passed when a queue is created, and
 * POWER_BROADCAST reads fields out of the raw bytes taken from that queue. PowerMonitor runs one
 * worker thread that polls the queue. Start and stop share a stop flag guarded by a lock. If the
 * native setup throws one of the caught exception types, the thread switches to timing its own
 * sleeps instead.
 */
using System;
using System.Runtime.InteropServices;
using Message = Microsoft.WindowsCE.Forms.Message;
using Microsoft.WindowsCE.Forms;
using System.Threading;

namespace Jalsavex.IDBlue.Lowlevel
{
    internal class PM
    {
        [DllImport("coredll")]
        public static extern IntPtr CreateMsgQueue(string Name, MSGQUEUEOPTIONS Options);
        [DllImport("coredll")]
        public static extern bool ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, int cbBufferSize, out int lpNumberOfBytesRead, int dwTimeout, out int pdwFlags);

        [DllImport("coredll")]
        public static extern IntPtr CreateEvent(int dwReserved1, bool bManualReset, bool bInitialState, string Name);
        [DllImport("coredll")]
        public static extern bool EventModify(IntPtr hEvent, int func);
        [DllImport("coredll")]
        public static extern bool CloseHandle(IntPtr h);
        [DllImport("coredll")]
        public static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, PowerEventType Flags);
        [DllImport("coredll")]
        public static extern bool StopPowerNotifications(IntPtr h);
        [DllImport("coredll")]
        public static extern Int32 WaitForSingleObject(IntPtr hHandle, Int32 dwMilliseconds);
        /// <summary>
        /// WaitForSingleObject returns this value when the handle is signalled. EventThread
        /// compares its result against it.
        /// </summary>
        public const int WAIT_OBJECT_0 = 0;
        public const int EVENT_SET = 3; 

    }

    /// <summary>
    /// Passed to CreateMsgQueue; the field order matches the native MSGQUEUEOPTIONS layout.
    /// </summary>
    internal class MSGQUEUEOPTIONS
    {
        public int dwSize;
        public int dwFlags;
        public int dwMaxMessages;
        public int cbMaxMessage;
        public int bReadAccess;

        public MSGQUEUEOPTIONS()
        {
            dwSize = Marshal.SizeOf(typeof(MSGQUEUEOPTIONS));
            dwFlags = 0;
            // The queue holds up to 20 messages, each up to 100 bytes.
            dwMaxMessages = 20;
            cbMaxMessage = 100;
            // 0 opens the queue for writing. The reader copy at 306 sets this to 1.
            bReadAccess = 0;
        }
    }

    /// <summary>
    /// The buffer layout is: message type as Int32 at offset 0, flags at 4, name length at 8, then
    /// that many bytes of power state name from offset 12.
    /// </summary>
    internal class POWER_BROADCAST
    {
        byte[] m_data;

        public POWER_BROADCAST(int size)
        {
            m_data = new byte[size];
        }

        public Byte[] Data
        {
            get
            {
                return m_data;
            }
        }

        public PowerEventType Message
        {
            get
            {
                return (PowerEventType)BitConverter.ToInt32(m_data, 0);
            }
        }

        public PowerState Flags
        {
            get
            {
                return (PowerState)BitConverter.ToInt32(m_data, 4);
            }
        }

        public int Length
        {
            get
            {
                return BitConverter.ToInt32(m_data, 8);
            }
        }

        public Byte[] SystemPowerState
        {
            get
            {
                // Length isn't always 0!
                Byte[] b = new Byte[Length];
                // Length must fit in the buffer after offset 12, or BlockCopy throws.
                Buffer.BlockCopy(m_data, 12, b, 0, Length);
                return b;
            }
        }
    }

    internal class PowerMonitor
    {
        public event PowerResumedDelegate PowerResumed;
        Thread eventWorker = null;
        /// <summary>
        /// Only Start and Stop change this flag. It does not show whether the worker is still
        /// running.
        /// </summary>
        bool threadStarted = false;
        bool m_StopThreadFlag = false;
        object stopThreadFlagSyncObj = new object();

        IntPtr m_hQueue;
        /// <summary>
        /// m_hQueue is the write-side handle given to RequestPowerNotifications. hQueue is the read
        /// side of the same named queue.
        /// </summary>
        IntPtr hQueue;

        public PowerMonitor()
        {
        }

        public void StartPowerMonitor()
        {
            if (!threadStarted)
            {
                // Join waits for a worker that an earlier Stop told to quit. That takes about 200
                // ms on the queue path or 1 s on the fallback path. The flag is cleared only after
                // the join; clearing it first would keep the old worker looping.
                if (eventWorker != null)
                {
                    eventWorker.Join();
                }
                StopThreadFlag = false;
                eventWorker = new Thread(new ThreadStart(EventThread));
                eventWorker.Start();
                threadStarted = true;
            }
        }

        /// <summary>
        /// Does not wait for the thread. It exits the next time it checks the flag.
        /// </summary>
        public void StopPowerMonitor()
        {
            StopThreadFlag = true;
            threadStarted = false;
        }

        bool StopThreadFlag
        {
            get
            {
                bool value;
                lock (stopThreadFlagSyncObj)
                {
                    value = m_StopThreadFlag;
                }
                return value;
            }
            set
            {
                lock (stopThreadFlagSyncObj)
                {
                    m_StopThreadFlag = value;
                }
            }
        }

        void EventThread()
        {
            bool useBackupPowerNotify = false; 

            try
            {
                // Both CreateMsgQueue calls use the same name, so the second opens this same queue
                // with read access.
                m_hQueue = PM.CreateMsgQueue("PowerEventWaitQueue", new MSGQUEUEOPTIONS());
                IntPtr hPower = PM.RequestPowerNotifications(m_hQueue, PowerEventType.PBT_RESUME);

                MSGQUEUEOPTIONS rReadFilter = new MSGQUEUEOPTIONS();
                rReadFilter.bReadAccess = 1;
                hQueue = PM.CreateMsgQueue("PowerEventWaitQueue", rReadFilter);

                while (!StopThreadFlag)
                {
                    // NOTE: ********* MUST USE TIMEOUT *********
                    // Since we are waiting on a different handle,
                    // we must use a timeout so as to not block forever.
                    // Otherwise, we could experience shutdown hangs.
                    if (PM.WaitForSingleObject(hQueue, 200) == PM.WAIT_OBJECT_0)
                    {
                        // 1024 bytes is far more than the 100-byte maximum message set in
                        // MSGQUEUEOPTIONS.
                        POWER_BROADCAST ppb = new POWER_BROADCAST(1024);
                        int l;
                        int f;
                        // A timeout of 0 is enough because the wait above has already reported
                        // that data is ready.
                        if (PM.ReadMsgQueue(hQueue, ppb.Data, ppb.Data.Length, out l, 0, out f))
                        {
                            if ((ppb.Message & PowerEventType.PBT_RESUME) == PowerEventType.PBT_RESUME)
                            {
                                // Handlers run on this worker thread.
                                PowerResumed();
                            }
                        }
                    }
                }
                // NOTE: ********* MUST STOP POWER NOTIFICATION ********* 
                PM.StopPowerNotifications(hPower);
                // The order is: stop notifications, then close the read handle, then the write
                // handle.
                PM.CloseHandle(hQueue);
                PM.CloseHandle(m_hQueue);
            }
            // Off Windows CE the queue options do not marshal (ArgumentException) and coredll or
            // its exports are missing (TypeLoadException); the fallback is used then too.
            catch(Exception e) when (e is MissingMethodException || e is TypeLoadException || e is ArgumentException)
            {
                // Exceptions of any other type are not caught here.
                useBackupPowerNotify = true;
            }

            if( useBackupPowerNotify == true )
            {
                while (!StopThreadFlag)
                {
                    DateTime t = DateTime.Now;
                    Thread.Sleep(1000);
                    DateTime f = DateTime.Now; 

                    // Example: if the device sleeps for 10 s during the 1 s Sleep, f - t is about
                    // 11 s, which is over 1.5 s, so the event is raised. A forward change of the
                    // system clock of more than 0.5 s gives the same result.
                    if (f - t > TimeSpan.FromSeconds(1.5))
                    {
                        PowerResumed();
                    }
                }
            }
        }

    }

}
