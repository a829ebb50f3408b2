using System;
using System.Threading;
using System.Windows.Forms;
using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Lowlevel;
using ReaderSimulator;
using Xunit;

// The library's hidden InvokeForm is one per process, so tests that talk to a reader run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A simulated reader and the library connected to it, as an application does. The library's
    /// async events reach the application through its hidden InvokeForm, so the library is made
    /// on a thread with a message loop, as a WinForms application's main thread would be.
    /// </summary>
    public sealed class ReaderFixture : IDisposable
    {
        static int nextPort = 10;
        public readonly SimulatedReader Sim;
        public readonly IDBlueNET Reader;

        public ReaderFixture()
        {
            StartMessageLoop();
            Sim = new SimulatedReader("IDBlue-SIM", "1234");
            int port = Sim.Start(0);
            int com = Interlocked.Increment(ref nextPort);
            Environment.SetEnvironmentVariable("COREDLL_COM" + com, port.ToString());
            Reader = Ui.Run(() => new IDBlueNET(IDBlueConnectionMethod.Serial));
            Reader.SerialPort = com;
            ManualResetEvent activated = new ManualResetEvent(false);
            Reader.OnDeviceActivated += delegate { activated.Set(); };
            Assert.Equal(ErrorCode.Success, Reader.BeginConnection());
            Assert.True(activated.WaitOne(10000), "the reader was not activated");
        }

        static Thread ui;

        /// <summary>Starts the UI thread, which makes the InvokeForm, before any IDBlueNET does.</summary>
        internal static void StartMessageLoop()
        {
            lock (typeof(ReaderFixture))
                if (ui == null) StartUiThread();
        }

        static void StartUiThread()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                IntPtr handle = InvokeForm.GetInstance().Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            ui.Start();
            ready.WaitOne();
        }

        public void Dispose()
        {
            Reader.Disconnect();
            Reader.Dispose();
            Sim.Dispose();
        }
    }

    [CollectionDefinition("reader")]
    public class ReaderCollection : ICollectionFixture<ReaderFixture>
    {
    }
}
