// Example for the reader library: connects through the connection method named on the command
// line and prints what the reader holds.
//   ReaderExample Serial <COM port number>
//   ReaderExample Bluetooth <reader address> <PIN>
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
                Console.Error.WriteLine("usage: ReaderExample Serial <port> | Bluetooth <address> <pin>");
                return 2;
            }
            // The library raises some events through its hidden form, which needs a message loop.
            Thread ui = new Thread(() => { IntPtr handle = InvokeForm.GetInstance().Handle; Application.Run(); }) { IsBackground = true };
            ui.Start();
            while (!InvokeForm.GetInstance().IsHandleCreated) Thread.Sleep(10);
            IDBlueConnectionMethod method = (IDBlueConnectionMethod)Enum.Parse(typeof(IDBlueConnectionMethod), args[0], true);
            using (IDBlueNET reader = new IDBlueNET(method))
            {
                ManualResetEvent activated = new ManualResetEvent(false);
                reader.OnDeviceActivated += delegate { activated.Set(); };
                if (method == IDBlueConnectionMethod.Serial)
                    reader.SerialPort = int.Parse(args[1]);
                else
                {
                    reader.Device = args[1];
                    reader.PIN = args.Length > 2 ? args[2] : "";
                }
                if (reader.BeginConnection() != ErrorCode.Success || !activated.WaitOne(15000))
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
            }
            return 0;
        }
    }
}
