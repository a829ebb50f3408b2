// Stand-in for the IDBlue RFID reader, a device this machine lacks: a simulated reader on loopback
// TCP that answers the wire protocol the library speaks (shared PROTOCOL.md) from its own state:
// the tag in its field, the stored tag list, its clock, settings, Bluetooth settings and the
// bootloader. Nothing is canned; every reply is built from that state.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReaderSimulator
{
    /// <summary>A tag in (or out of) the reader's field: its id (natural order), protocol and memory.</summary>
    public class SimulatedTag
    {
        public const int BlockSize = 4;
        public byte[] Id;
        public byte Protocol;
        public byte[][] Blocks;
        public bool[] Locked;

        public SimulatedTag(byte[] id, byte protocol, int blockCount)
        {
            Id = id;
            Protocol = protocol;
            Blocks = new byte[blockCount][];
            Locked = new bool[blockCount];
            for (int i = 0; i < blockCount; i++) Blocks[i] = new byte[BlockSize];
        }
    }

    /// <summary>One entry of the reader's tag store.</summary>
    public class StoredTag
    {
        public DateTime Time;
        public byte[] Uid;
        public byte Type;
    }

    /// <summary>Session or default configuration, in the order GET_SESSION_CONFIG sends it.</summary>
    public class ReaderConfig
    {
        public byte DevTimeout = 60, OpTimeout = 3, ConnectedMode = 1, DisconnectedMode = 0, Protocol = 1, Buzzer = 1, BtTimeout = 30;

        public byte[] ToBytes()
        {
            return new byte[] { DevTimeout, OpTimeout, ConnectedMode, DisconnectedMode, Protocol, Buzzer, BtTimeout };
        }

        public static ReaderConfig FromBytes(byte[] b, int offset)
        {
            return new ReaderConfig
            {
                DevTimeout = b[offset], OpTimeout = b[offset + 1], ConnectedMode = b[offset + 2], DisconnectedMode = b[offset + 3],
                Protocol = b[offset + 4], Buzzer = b[offset + 5], BtTimeout = b[offset + 6]
            };
        }

        public ReaderConfig Clone()
        {
            return FromBytes(ToBytes(), 0);
        }
    }

    public class SimulatedReader : IDisposable
    {
        const byte NACK = 0x1F, BL_OK = 0x21, BL_CHECKSUM_FAILED = 0x40;
        static readonly byte[] AsyncMarker = { 0x70, 0, 0, 0x70 };

        readonly object sync = new object();
        readonly Dictionary<string, SimulatedTag> knownTags = new Dictionary<string, SimulatedTag>();
        TcpListener listener;
        // Open links in the order they came; the first is the host's, later ones are short
        // queries such as a Bluetooth inquiry. Replies go to the link that asked (current),
        // events and trigger results to the host's.
        readonly List<Socket> links = new List<Socket>();
        Socket current;
        Thread acceptThread;
        volatile bool running;
        bool bootloader, closeLink;

        public string Name;
        public string Pin;
        public ReaderConfig Session = new ReaderConfig();
        public ReaderConfig Defaults = new ReaderConfig();
        public SimulatedTag TagInField;
        public readonly List<StoredTag> Store = new List<StoredTag>();
        public TimeSpan ClockOffset = TimeSpan.Zero;
        public bool ContinuousScan, EnforceTimestamp, Scanning;
        public ushort DuplicateElimination = 1000;
        public byte ContinuousScanTimeout = 10, BlockIndex, BlockCount = 1;
        public byte[] BlockData = new byte[SimulatedTag.BlockSize];
        public ushort[] Sniff = { 0, 0 }, PageScan = { 0x800, 0x12 }, InquiryScan = { 0x800, 0x12 };
        public byte Battery = 90, HardwareVersion = 3;
        public Version Firmware = new Version(2, 1, 5);
        /// <summary>The firmware image the bootloader received, page number to 256 bytes.</summary>
        public readonly Dictionary<int, byte[]> FirmwarePages = new Dictionary<int, byte[]>();
        public int FirmwareUploads;
        /// <summary>A reader with no bootloader ignores START_BOOTLOAD; one whose flash fails refuses every page.</summary>
        public bool NoBootloader, FlashFails;

        public SimulatedReader(string name, string pin)
        {
            Name = name;
            Pin = pin;
        }

        public DateTime Clock
        {
            get { return DateTime.Now + ClockOffset; }
        }

        public bool Connected
        {
            get { lock (links) return links.Count > 0; }
        }

        Socket Host
        {
            get { lock (links) return links.Count > 0 ? links[0] : null; }
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>Listens on loopback; port 0 takes a free one. Returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            running = true;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "reader" };
            acceptThread.Start();
            return Port;
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
            lock (links) foreach (Socket s in links) s.Close();
        }

        void AcceptLoop()
        {
            while (running)
            {
                Socket s;
                try { s = listener.AcceptSocket(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                s.NoDelay = true;
                lock (links) links.Add(s);
                new Thread(() => ServeLink(s)) { IsBackground = true, Name = "reader link" }.Start();
            }
        }

        void ServeLink(Socket s)
        {
            try { Serve(s); }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            lock (links) links.Remove(s);
            s.Close();
        }

        void Serve(Socket s)
        {
            List<byte> pending = new List<byte>();
            byte[] chunk = new byte[1024];
            bool inBootloader = false;
            while (running)
            {
                // A frame left incomplete by 50 ms of silence is dropped, which resynchronises
                // after bytes that are not a frame (such as the Baracoda break 01 02 01). The
                // bootloader's page records arrive in pieces 100 ms apart and are kept.
                if (!s.Poll(50000, SelectMode.SelectRead))
                {
                    if (!inBootloader) pending.Clear();
                    continue;
                }
                int n = s.Receive(chunk);
                if (n == 0) return;
                for (int i = 0; i < n; i++) pending.Add(chunk[i]);
                lock (sync)
                {
                    current = s;
                    bootloader = inBootloader;
                    while (bootloader ? TakeBootRecord(pending) : TakeFrame(pending)) { }
                    inBootloader = bootloader;
                    current = null;
                    if (closeLink) { closeLink = false; s.Shutdown(SocketShutdown.Both); return; }
                }
            }
        }

        bool TakeFrame(List<byte> pending)
        {
            if (pending.Count < 4) return false;
            int len = (pending[1] << 8) | pending[2];
            if (pending.Count < len + 4) return false;
            byte[] frame = pending.GetRange(0, len + 4).ToArray();
            byte chk = 0;
            foreach (byte b in frame) chk ^= b;
            if (chk != 0)
            {
                pending.RemoveAt(0);
                return true;
            }
            pending.RemoveRange(0, len + 4);
            byte[] payload = new byte[len];
            Array.Copy(frame, 3, payload, 0, len);
            Handle(frame[0], payload);
            return true;
        }

        bool TakeBootRecord(List<byte> pending)
        {
            if (pending.Count >= 2 && pending[0] == 0xFF && pending[1] == 0xFF)
            {
                pending.RemoveRange(0, 2);
                bootloader = false;
                FirmwareUploads++;
                return true;
            }
            if (pending.Count < 259) return false;
            byte[] record = pending.GetRange(0, 259).ToArray();
            pending.RemoveRange(0, 259);
            byte chk = 0;
            for (int i = 0; i < 258; i++) chk ^= record[i];
            if (chk != record[258] || FlashFails)
            {
                SendRaw(BL_CHECKSUM_FAILED);
                return true;
            }
            byte[] page = new byte[256];
            Array.Copy(record, 2, page, 0, 256);
            FirmwarePages[((record[0] << 8) | record[1]) / 256] = page;
            SendRaw(BL_OK);
            return true;
        }

        // ---------- frames ----------

        static byte[] Frame(byte cmd, params byte[] payload)
        {
            byte[] f = new byte[payload.Length + 4];
            f[0] = cmd;
            f[1] = (byte)(payload.Length >> 8);
            f[2] = (byte)payload.Length;
            payload.CopyTo(f, 3);
            for (int i = 0; i < f.Length - 1; i++) f[f.Length - 1] ^= f[i];
            return f;
        }

        static byte[] Concat(params object[] parts)
        {
            List<byte> all = new List<byte>();
            foreach (object p in parts)
            {
                if (p is byte[]) all.AddRange((byte[])p);
                else all.Add(Convert.ToByte(p));
            }
            return all.ToArray();
        }

        static byte[] Reversed(byte[] b)
        {
            byte[] r = (byte[])b.Clone();
            Array.Reverse(r);
            return r;
        }

        static byte[] U16(ushort a, ushort b)
        {
            return new byte[] { (byte)(a >> 8), (byte)a, (byte)(b >> 8), (byte)b };
        }

        static byte[] TimeBytes(DateTime t)
        {
            return new byte[] { (byte)(t.Year - 2000), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second };
        }

        static DateTime? ParseTime(byte[] b, int offset)
        {
            try { return new DateTime(2000 + b[offset], b[offset + 1], b[offset + 2], b[offset + 3], b[offset + 4], b[offset + 5]); }
            catch (ArgumentException) { return null; }
        }

        void Send(byte[] data)
        {
            Socket c = current ?? Host;
            if (c == null) return;
            try { c.Send(data); }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void SendRaw(byte b)
        {
            Send(new[] { b });
        }

        void Reply(byte cmd, params byte[] payload)
        {
            Send(Frame(cmd, payload));
        }

        void Status(byte cmd, bool ok)
        {
            Reply(cmd, (byte)(ok ? 1 : 0));
        }

        void Nack()
        {
            Send(Frame(NACK));
        }

        /// <summary>Tag-ID length of the current protocol: TagIT 4, ISO15693 and Inside 8.</summary>
        int IdLength
        {
            get { return Session.Protocol == 2 ? 4 : 8; }
        }

        /// <summary>The tag a request addresses (reversed id, or all zeros for any tag), if it is in the field.</summary>
        SimulatedTag Addressed(byte[] payload)
        {
            SimulatedTag tag = TagInField;
            if (tag == null || tag.Protocol != Session.Protocol || payload.Length < IdLength) return null;
            byte[] id = new byte[IdLength];
            Array.Copy(payload, id, IdLength);
            bool any = Array.TrueForAll(id, b => b == 0);
            return any || BitConverter.ToString(Reversed(id)) == BitConverter.ToString(tag.Id) ? tag : null;
        }

        byte[] ReadBlocks(SimulatedTag tag, int index, int count)
        {
            if (count == 0 || index + count > tag.Blocks.Length) return null;
            byte[] data = new byte[count * SimulatedTag.BlockSize];
            for (int i = 0; i < count; i++) tag.Blocks[index + i].CopyTo(data, i * SimulatedTag.BlockSize);
            return data;
        }

        bool WriteBlocks(SimulatedTag tag, int index, byte[] data, int offset, int count)
        {
            if (index + count > tag.Blocks.Length) return false;
            for (int i = 0; i < count; i++) if (tag.Locked[index + i]) return false;
            for (int i = 0; i < count; i++) Array.Copy(data, offset + i * SimulatedTag.BlockSize, tag.Blocks[index + i], 0, SimulatedTag.BlockSize);
            return true;
        }

        // ---------- commands ----------

        void Handle(byte cmd, byte[] p)
        {
            int n = IdLength;
            SimulatedTag tag;
            switch (cmd)
            {
                case 0x2F: Reply(cmd, Session.ToBytes()); break;
                case 0x27: Reply(cmd, Defaults.ToBytes()); break;
                case 0x2E:
                case 0x26:
                    ReaderConfig conf = ReaderConfig.FromBytes(p, 0);
                    bool valid = IsProtocol(conf.Protocol) && IsConnectedMode(conf.ConnectedMode) && conf.DisconnectedMode <= 2;
                    if (valid && cmd == 0x2E) Session = conf;
                    if (valid && cmd == 0x26) Defaults = conf;
                    Status(cmd, valid);
                    break;
                case 0x10: Defaults = Session.Clone(); Status(cmd, true); break;
                case 0x11: Session = Defaults.Clone(); Status(cmd, true); break;
                case 0x01:
                    tag = Addressed(new byte[n]);
                    if (tag == null) Nack(); else Reply(cmd, Reversed(tag.Id));
                    break;
                case 0x12:
                    tag = Addressed(p);
                    byte[] block = tag == null ? null : ReadBlocks(tag, p[n], 1);
                    if (block == null) Nack(); else Reply(cmd, Concat(Reversed(tag.Id), 1, block));
                    break;
                case 0x13:
                    tag = Addressed(p);
                    byte[] blocks = tag == null ? null : ReadBlocks(tag, p[n], p[n + 1]);
                    if (blocks == null) Nack(); else Reply(cmd, Concat(Reversed(tag.Id), p[n], p[n + 1], blocks));
                    break;
                case 0x15:
                    tag = Addressed(p);
                    if (tag == null) { Nack(); break; }
                    Reply(cmd, Concat(Reversed(tag.Id), p[n], WriteBlocks(tag, p[n], p, n + 1, 1) ? 1 : 0));
                    break;
                case 0x16:
                    tag = Addressed(p);
                    if (tag == null) { Nack(); break; }
                    Reply(cmd, Concat(Reversed(tag.Id), p[n], p[n + 1], WriteBlocks(tag, p[n], p, n + 2, p[n + 1]) ? 1 : 0));
                    break;
                case 0x19:
                    tag = Addressed(p);
                    if (tag == null || p[n] >= tag.Blocks.Length) { Nack(); break; }
                    tag.Locked[p[n]] = true;
                    Reply(cmd, Concat(Reversed(tag.Id), p[n], 1));
                    break;
                case 0x18:
                    tag = Addressed(p);
                    if (tag == null) Nack(); else Reply(cmd, Concat(Reversed(tag.Id), SimulatedTag.BlockSize, tag.Blocks.Length));
                    break;
                case 0x23: Reply(cmd, Battery, HardwareVersion, (byte)Firmware.Major, (byte)Firmware.Minor, (byte)Firmware.Build); break;
                case 0x24:
                    if (!IsConnectedMode(p[0])) { Status(cmd, false); break; }
                    Session.ConnectedMode = p[0];
                    if (p.Length > 1) BlockIndex = p[1];
                    if (p.Length > 2) BlockData = new byte[] { p[2], p[3], p[4], p[5] };
                    Status(cmd, true);
                    break;
                case 0x25: Reply(cmd, Session.ConnectedMode); break;
                case 0x28:
                    DateTime? t = ParseTime(p, 0);
                    if (t.HasValue) ClockOffset = t.Value - DateTime.Now;
                    Status(cmd, t.HasValue);
                    break;
                case 0x29: Reply(cmd, TimeBytes(Clock)); break;
                case 0x60: Reply(cmd, (byte)(Store.Count >> 8), (byte)Store.Count); break;
                case 0x61:
                    int i = (p[0] << 8) | p[1];
                    if (i >= Store.Count) { Nack(); break; }
                    Reply(cmd, Concat(TimeBytes(Store[i].Time), Reversed(Store[i].Uid), Store[i].Type));
                    break;
                case 0x62: Store.Clear(); Status(cmd, true); break;
                case 0x91:
                case 0x92:
                    // Power down and Bluetooth off both end the link once they are answered.
                    Status(cmd, true);
                    closeLink = true;
                    break;
                case 0xA0: Session = Defaults.Clone(); Scanning = false; Status(cmd, true); break;
                case 0x20:
                    if (IsProtocol(p[0])) Session.Protocol = p[0];
                    Status(cmd, IsProtocol(p[0]));
                    break;
                case 0x21: Reply(cmd, Session.Protocol); break;
                case 0x2A:
                    if (p[0] <= 2) Session.DisconnectedMode = p[0];
                    Status(cmd, p[0] <= 2);
                    break;
                case 0x2B: Reply(cmd, Session.DisconnectedMode); break;
                case 0x2C: Session.Buzzer = p[0]; Status(cmd, true); break;
                case 0x2D: Reply(cmd, Session.Buzzer); break;
                case 0x40: Pin = Encoding.ASCII.GetString(p); Status(cmd, true); break;
                case 0x41: Reply(cmd, Encoding.ASCII.GetBytes(Pin)); break;
                case 0x42:
                    if (p.Length <= 24) Name = Encoding.ASCII.GetString(p);
                    Status(cmd, p.Length <= 24);
                    break;
                case 0x43: Reply(cmd, Encoding.ASCII.GetBytes(Name)); break;
                case 0x44: Sniff = Pair(p); Status(cmd, true); break;
                case 0x45: Reply(cmd, U16(Sniff[0], Sniff[1])); break;
                case 0x46: PageScan = Pair(p); Status(cmd, true); break;
                case 0x47: Reply(cmd, U16(PageScan[0], PageScan[1])); break;
                case 0x48: InquiryScan = Pair(p); Status(cmd, true); break;
                case 0x49: Reply(cmd, U16(InquiryScan[0], InquiryScan[1])); break;
                case 0x80: Status(cmd, true); break;
                case 0x88: Status(cmd, true); break;
                case 0x09:
                    byte[] value = GetProperty(p[1]);
                    if (value == null) Nack(); else Reply(cmd, Concat(p[0], p[1], value));
                    break;
                case 0x08:
                    byte[] v = new byte[p.Length - 2];
                    Array.Copy(p, 2, v, 0, v.Length);
                    Reply(cmd, p[0], p[1], (byte)(SetProperty(p[1], v) ? 1 : 0));
                    break;
                case 0x32:
                    Scanning = p[0] != 0;
                    Reply(cmd, 0, p[0], 1);
                    break;
                case 0x99: Status(cmd, true); Trigger(); break;
                case 0x03: Status(cmd, p[0] <= 5); break;
                case 0x30:
                    if (NoBootloader) break;
                    bootloader = true;
                    SendRaw(BL_OK);
                    break;
                default: Nack(); break;
            }
        }

        static ushort[] Pair(byte[] p)
        {
            return new ushort[] { (ushort)((p[0] << 8) | p[1]), (ushort)((p[2] << 8) | p[3]) };
        }

        static bool IsProtocol(byte code)
        {
            return code == 1 || code == 2 || code == 5;
        }

        static bool IsConnectedMode(byte mode)
        {
            return mode <= 1 || (mode >= 3 && mode <= 6);
        }

        byte[] GetProperty(byte code)
        {
            switch (code)
            {
                case 0x00: return new[] { (byte)(ContinuousScan ? 1 : 0) };
                case 0x01: return new[] { (byte)(EnforceTimestamp ? 1 : 0) };
                case 0x02: return new[] { (byte)(DuplicateElimination >> 8), (byte)DuplicateElimination };
                case 0x03: return TimeBytes(Clock);
                case 0x04: return new[] { Session.DisconnectedMode };
                case 0x05: return new[] { Session.ConnectedMode };
                case 0x06: return new[] { Session.Protocol };
                case 0x07: return new[] { Session.Buzzer };
                case 0x08: return new[] { Session.DevTimeout };
                case 0x09: return new[] { Session.OpTimeout };
                case 0x0A: return new[] { Session.BtTimeout };
                case 0x0B: return new[] { ContinuousScanTimeout };
                case 0x0C: return new[] { BlockIndex };
                case 0x0D: return BlockData;
                case 0x0E: return new[] { BlockCount };
                default: return null;
            }
        }

        bool SetProperty(byte code, byte[] v)
        {
            if (v.Length == 0) return false;
            switch (code)
            {
                case 0x00: ContinuousScan = v[0] != 0; return true;
                case 0x01: EnforceTimestamp = v[0] != 0; return true;
                case 0x02: DuplicateElimination = (ushort)((v[0] << 8) | v[1]); return true;
                case 0x03:
                    DateTime? t = ParseTime(v, 0);
                    if (t.HasValue) ClockOffset = t.Value - DateTime.Now;
                    return t.HasValue;
                case 0x04: if (v[0] > 2) return false; Session.DisconnectedMode = v[0]; return true;
                case 0x05: if (!IsConnectedMode(v[0])) return false; Session.ConnectedMode = v[0]; return true;
                case 0x06: if (!IsProtocol(v[0])) return false; Session.Protocol = v[0]; return true;
                case 0x07: Session.Buzzer = (byte)(v[0] != 0 ? 1 : 0); return true;
                case 0x08: Session.DevTimeout = v[0]; return true;
                case 0x09: Session.OpTimeout = v[0]; return true;
                case 0x0A: Session.BtTimeout = v[0]; return true;
                case 0x0B: ContinuousScanTimeout = v[0]; return true;
                case 0x0C: BlockIndex = v[0]; return true;
                case 0x0D: if (v.Length > 8) return false; BlockData = v; return true;
                case 0x0E: BlockCount = v[0]; return true;
                default: return false;
            }
        }

        // ---------- what a person does with the reader ----------

        /// <summary>Puts a tag in the field; a tag seen before keeps its memory.</summary>
        public SimulatedTag PresentTag(byte[] id, byte protocol)
        {
            lock (sync)
            {
                string key = BitConverter.ToString(id) + "/" + protocol;
                SimulatedTag tag;
                if (!knownTags.TryGetValue(key, out tag))
                {
                    tag = new SimulatedTag(id, protocol, protocol == 2 ? 8 : 28);
                    knownTags[key] = tag;
                }
                TagInField = tag;
                if (Connected && (Scanning || ContinuousScan) && protocol == Session.Protocol)
                    Send(Concat(AsyncMarker, Frame(0x01, Reversed(tag.Id))));
                return tag;
            }
        }

        public void RemoveTag()
        {
            lock (sync) { TagInField = null; }
        }

        public void PressTrigger()
        {
            lock (sync) { Trigger(); }
        }

        /// <summary>
        /// Connected, the trigger sends what the connected mode calls for; with no host, in the
        /// tag-store disconnected mode it stores the tag in the field.
        /// </summary>
        void Trigger()
        {
            SimulatedTag tag = Addressed(new byte[IdLength]);
            if (!Connected)
            {
                if (Session.DisconnectedMode == 1 && tag != null)
                {
                    byte[] uid = new byte[8];
                    Array.Copy(tag.Id, 0, uid, 8 - tag.Id.Length, tag.Id.Length);
                    Store.Add(new StoredTag { Time = Clock, Uid = uid, Type = tag.Protocol });
                }
                return;
            }
            if (Session.ConnectedMode == 1)
            {
                Send(Frame(0xFF));
                return;
            }
            if (tag == null) return;
            byte[] id = Reversed(tag.Id);
            byte[] frame = null;
            switch (Session.ConnectedMode)
            {
                case 3: frame = Frame(0x01, id); break;
                case 4:
                    byte[] block = ReadBlocks(tag, BlockIndex, 1);
                    if (block != null) frame = Frame(0x12, Concat(id, 1, block));
                    break;
                case 5:
                    byte[] data = new byte[SimulatedTag.BlockSize];
                    Array.Copy(BlockData, data, Math.Min(BlockData.Length, data.Length));
                    frame = Frame(0x15, Concat(id, BlockIndex, WriteBlocks(tag, BlockIndex, data, 0, 1) ? 1 : 0));
                    break;
                case 6:
                    byte[] blocks = ReadBlocks(tag, BlockIndex, BlockCount);
                    if (blocks != null) frame = Frame(0x13, Concat(id, BlockIndex, BlockCount, blocks));
                    break;
            }
            if (frame != null) Send(Concat(AsyncMarker, frame));
        }
    }
}
