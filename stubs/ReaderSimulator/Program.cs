// The simulated reader's console: starts it on a loopback port and takes typed commands for what
// a person does with a reader (present or remove a tag, pull the trigger).
using System;
using System.Globalization;

namespace ReaderSimulator
{
    public static class Program
    {
        const string Help = "commands: tag <hex id> [iso|tagit|inside] | remove | press | status | quit";

        public static int Main(string[] args)
        {
            int port = 7001;
            string name = "IDBlue-SIM", pin = "1234";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    case "--name": name = args[i + 1]; break;
                    case "--pin": pin = args[i + 1]; break;
                    default: Console.Error.WriteLine("usage: ReaderSimulator [--port N] [--name NAME] [--pin PIN]"); return 2;
                }
            }
            SimulatedReader reader = new SimulatedReader(name, pin);
            Console.WriteLine("Simulated reader '{0}' listening on 127.0.0.1:{1}", name, reader.Start(port));
            Console.WriteLine(Help);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                try
                {
                    switch (w[0])
                    {
                        case "tag":
                            byte protocol = w.Length < 3 ? (byte)1 : w[2] == "tagit" ? (byte)2 : w[2] == "inside" ? (byte)5 : (byte)1;
                            reader.PresentTag(ParseHex(w[1]), protocol);
                            Console.WriteLine("tag {0} in the field", w[1].ToUpperInvariant());
                            break;
                        case "remove": reader.RemoveTag(); Console.WriteLine("field empty"); break;
                        case "press": reader.PressTrigger(); Console.WriteLine("trigger pressed"); break;
                        case "status":
                            Console.WriteLine("connected={0} mode={1} protocol={2} stored={3} clock={4:u} firmware uploads={5}",
                                reader.Connected, reader.Session.ConnectedMode, reader.Session.Protocol, reader.Store.Count, reader.Clock, reader.FirmwareUploads);
                            break;
                        case "quit": reader.Dispose(); return 0;
                        default: Console.WriteLine(Help); break;
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine(Help);
                }
            }
            // Input closed (started in the background): keep serving until the process is ended.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        static byte[] ParseHex(string hex)
        {
            if (hex.Length % 2 != 0) throw new FormatException();
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            return b;
        }
    }
}
