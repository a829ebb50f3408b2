// Example for the reader library: connects through the connection method named on the command
// line and prints what the reader holds.
//   ReaderExample Serial <COM port number>
//   ReaderExample Bluetooth <reader address> <PIN>
//   ReaderExample Franson <reader address> <PIN>
using System;
using System.Threading;
using System.Windows.Forms;
using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Lowlevel;

namespace ReaderExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ReaderExample Serial <port> | Bluetooth <address> <pin> | Franson <address> <pin>");
                return 2;
            }
            IDBlueConnectionMethod method = (IDBlueConnectionMethod)Enum.Parse(typeof(IDBlueConnectionMethod), args[0], true);
            // As in a WinForms application, the library is created on the thread that runs the
            // message loop (its hidden form raises some events there); the work runs beside it.
            int result = 1;
            IDBlueNET reader;
            try
            {
                reader = new IDBlueNET(method);
            }
            catch (IDBlueInitException e)
            {
                // The connection method could not start (the Franson stack refuses without a licence).
                Console.Error.WriteLine(e.InnerException != null ? e.InnerException.Message : e.Message);
                return 1;
            }
            using (reader)
            {
                Thread work = new Thread(() =>
                {
                    result = Run(reader, method, args);
                    InvokeForm.GetInstance().BeginInvoke(new MethodInvoker(Application.ExitThread));
                });
                work.Start();
                Application.Run();
            }
            return result;
        }

        static int Run(IDBlueNET reader, IDBlueConnectionMethod method, string[] args)
        {
            ManualResetEvent activated = new ManualResetEvent(false), failed = new ManualResetEvent(false);
            reader.OnDeviceActivated += delegate { activated.Set(); };
            reader.OnConnectFailed += delegate { failed.Set(); };
            if (method == IDBlueConnectionMethod.Serial)
                reader.SerialPort = int.Parse(args[1]);
            else
            {
                reader.Device = args[1];
                reader.PIN = args.Length > 2 ? args[2] : "";
            }
            if (reader.BeginConnection() != ErrorCode.Success || WaitHandle.WaitAny(new WaitHandle[] { activated, failed }, 15000) != 0)
            {
                Console.Error.WriteLine("Could not connect to the reader.");
                return 1;
            }

            IDBlueStatus status;
            if (reader.GetStatus(out status) == ErrorCode.Success)
                Console.WriteLine("Firmware {0}, battery {1}", status.FirmwareVersion, status.BatteryLevel);
            Configuration conf;
            if (reader.GetSessionConfig(out conf) == ErrorCode.Success)
                Console.WriteLine("Protocol {0}, connected mode {1}, disconnected mode {2}", conf.Protocol, conf.ConnectedMode, conf.DisconnectedMode);
            DateTime clock;
            if (reader.GetTime(out clock) == ErrorCode.Success)
                Console.WriteLine("Reader clock {0:u}", clock);
            int stored;
            if (reader.GetTagCount(out stored) == ErrorCode.Success)
                Console.WriteLine("Stored tags {0}", stored);

            SelectMediaObject tag;
            if (reader.ScanMediaId(out tag) == ErrorCode.Success)
            {
                Console.WriteLine("Tag in the field {0}", tag.MediaIDToString());
                Block block;
                if (reader.ReadBlock(0, out block) == ErrorCode.Success)
                    Console.WriteLine("Block 0: {0}", BitConverter.ToString(block.Data));
            }
            else
                Console.WriteLine("No tag in the field");
            reader.Disconnect();
            return 0;
        }
    }
}
