/*
 * Declares the native entry points of BM_Dll.dll and one coredll.dll function as static P/Invoke
 * methods. It also adds two managed wrappers for native calls that need extra handling. Most
 * externs are public and called directly. CleanInternal and UploadInternal are private, so callers
 * go through Clean, which waits after success, and Upload, which turns a file name into a
 * zero-terminated ASCII byte array. The class keeps no state of its own.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CyraRio
{
    /// <summary>
    /// Made only of static members, so it is used through the type name and cannot be subclassed.
    /// </summary>
    public sealed class BaracodaAccess
    {
        // ---------- External window definitions -----------
        [DllImport("coredll.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Unicode)]
        internal static extern uint RegisterWindowMessage(string message);

        // ---------- SDK function definitions ---------------

        [DllImport("BM_Dll.dll", EntryPoint = "NET_Init", CharSet = CharSet.Unicode)]
        public static extern int Init(int hWnd);

        /// <summary>
        /// Private, so the only managed path to NET_Clean is Clean, which adds the post-success
        /// wait.
        /// </summary>
        [DllImport("BM_Dll.dll", EntryPoint = "NET_Clean", CharSet = CharSet.Unicode)]
        private static extern int CleanInternal();

        /// <summary>
        /// CharSet.Unicode makes the pin string marshal as UTF-16, while the address is handed over
        /// as a plain byte array with no length argument.
        /// </summary>
        [DllImport("BM_Dll.dll", EntryPoint = "NET_Bond", CharSet = CharSet.Unicode)]
        public static extern bool Bond(byte[] bda, string pin);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_BondQuery", CharSet = CharSet.Unicode)]
        public static extern bool BondQuery(byte[] bda);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_UnBond", CharSet = CharSet.Unicode)]
        public static extern bool UnBond(byte[] bda);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_StartFindDevices", CharSet = CharSet.Unicode)]
        public static extern bool StartFindDevices(bool flush, byte[] cod);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_StopFindDevices", CharSet = CharSet.Unicode)]
        public static extern void StopFindDevices();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_GetInquiryCount", CharSet = CharSet.Unicode)]
        public static extern int GetInquiryCount();

        /// <summary>
        /// Fills the caller-allocated name, bda and cl arrays in place; no sizes are passed, so the
        /// arrays must be large enough for whatever the native side writes.
        /// </summary>
        [DllImport("BM_Dll.dll", EntryPoint = "NET_GetNext", CharSet = CharSet.Unicode)]
        public static extern int GetNext(int id,
            byte[] name,
            byte[] bda,
            byte[] cl);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_SetPeerAddr", CharSet = CharSet.Unicode)]
        public static extern int SetPeerAddr(byte[] bda);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_GetPeerAddr", CharSet = CharSet.Unicode)]
        public static extern void GetPeerAddr(byte[] bda);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_ConnectByAddr", CharSet = CharSet.Unicode)]
        public static extern int ConnectByAddr(byte[] bda, string pin, byte scn);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_IsConnected", CharSet = CharSet.Unicode)]
        public static extern bool IsConnected();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_Disconnect", CharSet = CharSet.Unicode)]
        public static extern int Disconnect();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_Autoconnect", CharSet = CharSet.Unicode)]
        public static extern int Autoconnect(bool op);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_StartReading", CharSet = CharSet.Unicode)]
        public static extern void StartReading();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_PauseReading", CharSet = CharSet.Unicode)]
        public static extern void PauseReading();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_StopReading", CharSet = CharSet.Unicode)]
        public static extern void StopReading();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_IsPaused", CharSet = CharSet.Unicode)]
        public static extern bool IsPaused();

        /// <summary>
        /// size is passed apart from RcvBuffer, so it should not exceed RcvBuffer.Length; pread is
        /// an out value filled by the native call.
        /// </summary>
        [DllImport("BM_Dll.dll", EntryPoint = "NET_RawRead", CharSet = CharSet.Unicode)]
        public static extern int RawRead(byte[] RcvBuffer, uint size, out uint pread, uint tmo);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_RawWrite", CharSet = CharSet.Unicode)]
        public static extern int RawWrite(byte[] SndBuffer, ushort size);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_GetReadBufferLen", CharSet = CharSet.Unicode)]
        public static extern uint GetReadBufferLen();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_CleanBuffer", CharSet = CharSet.Unicode)]
        public static extern void CleanBuffer();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_ReadData", CharSet = CharSet.Unicode)]
        public static extern uint ReadData(byte[] bcode, out uint id);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_SetApplicationAck", CharSet = CharSet.Unicode)]
        public static extern int SetApplicationAck(bool appAck);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_AcknowledgeBarcode", CharSet = CharSet.Unicode)]
        public static extern int AcknowledgeBarcode(uint id, bool positive);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_GetReaderMode", CharSet = CharSet.Unicode)]
        public static extern int GetReaderMode(out byte conf);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_SetReaderMode", CharSet = CharSet.Unicode)]
        public static extern int SetReaderMode(byte conf);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_GetNumBarcodes", CharSet = CharSet.Unicode)]
        public static extern int GetNumBarcodes(out uint nb);

        /// <summary>
        /// Takes raw bytes rather than a string, so CharSet.Unicode does not apply here; Upload
        /// supplies the 8-bit, zero-terminated file name.
        /// </summary>
        [DllImport("BM_Dll.dll", EntryPoint = "NET_Upload", CharSet = CharSet.Unicode)]
        private static extern int UploadInternal(byte[] file);

        [DllImport("BM_Dll.dll", EntryPoint = "NET_AbortUpload", CharSet = CharSet.Unicode)]
        public static extern int AbortUpload();

        [DllImport("BM_Dll.dll", EntryPoint = "NET_PurgeBarcodes", CharSet = CharSet.Unicode)]
        public static extern int PurgeBarcodes();

        // ---------- Utility functions ---------------
        public static int Clean()
        {
            int ret = CleanInternal();

            // Any nonzero native code is returned as is, with no delay.
            if (ret != 0)
                return ret;

            // On success the calling thread is blocked for one second before 0 is returned, so a
            // caller on a UI thread stalls for that long.
            Thread.Sleep(1000);
            return 0;
        }

        /// <summary>
        /// Builds the native argument by hand: for file "a.txt" GetBytes yields 5 bytes, the array
        /// is sized 6, bytes 0 to 4 are copied and byte 5 is set to 0.
        /// </summary>
        public static int Upload(string file)
        {
            // Encoding.ASCII replaces any character above 127 with '?', so a non-ASCII path
            // reaches the native side altered.
            Encoding enc = Encoding.ASCII;

            byte[] ByteStringFilename = enc.GetBytes(file);
            // One extra slot holds a terminating zero byte, giving a C-style string.
            byte[] stringtobytesFilename = new byte[ByteStringFilename.Length + 1];

            for (int i = 0; i < ByteStringFilename.Length; i++)
                stringtobytesFilename[i] = ByteStringFilename[i];

            stringtobytesFilename[ByteStringFilename.Length] = 0;

            // The native result code is returned unchanged.
            return UploadInternal(stringtobytesFilename);
        }
    }
}
