/*
 * Wraps native Bluetooth barcode-reader objects in managed classes and relays window messages from
 * the native layer to managed delegates. HiddenWindow is a form whose WndProc compares each
 * incoming message number against its BM_ fields. A match becomes a call on one of three static
 * delegates (inquiry/stack, connect or barcode), with a small code that the public enums name.
 * CInquiryNET, a lazily created singleton, is the public way to add and remove those delegates,
 * and CAutoConnectNET is a singleton around the native auto-connect pointer. The per-model classes
 * pair a native device pointer with its parent reader, and ManagedWrapper turns exceptions from
 * native start-up and shutdown into a 0 result.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/*** Assembly Management unit **/
namespace QuaneVel
{
    /**** This managed class encapsulate a base bluethooth device ****/
    public class CBtDeviceNET : IDisposable
    {
        /// <summary>
        /// Native object owned by this wrapper; Dispose frees it and sets it to null.
        /// </summary>
        protected unsafe CBtDevice* m_Device;
        /// <summary>
        /// Chooses the release call in Dispose: true frees through DeleteCBtDevice, false treats
        /// the object as a CBarcodeReader.
        /// </summary>
        protected bool isStandAlone;

        /// <summary>
        /// The null check makes a second Dispose do nothing, because the first one clears the
        /// pointer. The native object is freed only when m_Id is 0 to 6, the ScannerType range. For
        /// example, Id 4 with isStandAlone false goes to DeleteCBarcodeReader, while Id 7 frees
        /// nothing but still clears the pointer.
        /// </summary>
        public virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (m_Device != null)
            {
                // The CBarcodeReader derives from CBtDevice, so we need two different delete functions
                if (m_Id <= 6)
                {
                    // The cast in the else branch hands the reader-specific delete the derived
                    // pointer type it expects.
                    if (isStandAlone)
                        Module.DeleteCBtDevice(m_Device);
                    else
                        Module.DeleteCBarcodeReader((CBarcodeReader*)m_Device);
                }

                // Clearing the pointer is what stops a repeated Dispose from freeing the same
                // native object twice.
                m_Device = (CBtDevice*)0;
            }

            // Finalization is suppressed only on the explicit path; a call with false leaves the
            // object's finalization state as it was.
            if (disposing)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The public path always passes true, so it both frees the native object and suppresses
        /// finalization.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Read-only; its value also decides in Dispose whether the native object is freed.
        /// </summary>
        public byte Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// Returns the raw pointer without handing over ownership; it is no longer valid once
        /// Dispose has run.
        /// </summary>
        public unsafe CBtDevice* GetDevice()
        {
            return m_Device;
        }

        private byte m_Id;
    }

    /**** This managed class encapsulate AutoConnectManager object ****/

    public sealed class CAutoConnectNET
    {
        private unsafe CAutoConnect* m_AutoConnect;
        /// <summary>
        /// Shared instance, created on the first GetInstance call.
        /// </summary>
        private static CAutoConnectNET m_Instance;

        /// <summary>
        /// Creates the instance on the first call; later calls return that same object, so the
        /// native manager is fetched once.
        /// </summary>
        public static CAutoConnectNET GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new CAutoConnectNET();
            }

            return m_Instance;
        }

        /// <summary>
        /// Private, so GetInstance is the only way to create the wrapper.
        /// </summary>
        unsafe CAutoConnectNET()
        {
            m_AutoConnect = Module.GetAutoConnectManager();
        }

    }

    /**** This managed class encapsulate a barcode reader of any type ****/
    public sealed class CBarcodeReaderNET : CBtDeviceNET
    {
        /// <summary>
        /// Holds the device as the derived native reader type, alongside the base class's CBtDevice
        /// pointer.
        /// </summary>
        unsafe CBarcodeReader* m_CBRDevice;
    }

    /**** This static class encapsulate a Dialog like windows ****/
    public delegate void WindowsCallback(int __unnamed000, int __unnamed001);

    /// <summary>
    /// Form used for its window handle, whose WndProc receives notifications from the native layer;
    /// GetInstance hands out one shared instance.
    /// </summary>
    class HiddenWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Receives codes 1 to 9 (InquiryResult, DiscoveryResult and StackResult values) with 0 as
        /// the second argument.
        /// </summary>
        private static WindowsCallback m_InquiryCallback;

        /// <summary>
        /// Receives a ConnectResult code 0 to 2 and the message's WParam.
        /// </summary>
        private static WindowsCallback m_ConnectCallback;

        /// <summary>
        /// Receives the barcode message's WParam and LParam, both as int.
        /// </summary>
        private static WindowsCallback m_BarcodeCallback;

        private static HiddenWindow m_Instance;

        /// <summary>
        /// Message numbers WndProc compares against. BM_APP_REGISTER, BM_APP_UNREGISTER and
        /// BM_ERROR are never tested there, so those messages go to default handling.
        /// </summary>
        private uint BM_INQUIRY_STARTED;
        private uint BM_INQUIRY_COMPLETE;
        private uint BM_DISCOVERY_STARTED;
        private uint BM_DISCOVERY_COMPLETE;
        private uint BM_DEVICE_CONNECTED;
        private uint BM_DEVICE_DISCONNECTED;
        private uint BM_DEVICE_CONNECTING;
        private uint BM_NEW_BARCODE;
        private uint BM_APP_REGISTER;
        private uint BM_APP_UNREGISTER;
        private uint BM_ERROR;
        private uint BM_STACK_DOWN;
        private uint BM_STACK_UNLOADED;
        private uint BM_STACK_ERROR;
        private uint BM_STACK_UP;
        private uint BM_STACK_RELOADED;
        /// <summary>
        /// The string is marshalled as ANSI; the return value is the number registered for that
        /// name.
        /// </summary>
        [DllImport("User32")]
        private static extern uint RegisterWindowMessageA(string message);

        public static HiddenWindow GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new HiddenWindow();
            }
            return m_Instance;
        }

        /// <summary>
        /// Handles a matched message with a subscriber by calling the delegate instead of
        /// base.WndProc, so default processing is skipped. A matched message with no subscriber, or
        /// a message that matches nothing, goes to base.WndProc. For example, BM_STACK_UP with an
        /// inquiry subscriber becomes m_InquiryCallback(8, 0).
        /// </summary>
        protected override void WndProc(ref Message m)
        {

            // Tests run in a fixed order and the first match wins, so if two fields held the same
            // number, the earlier branch would take the message.
            if (m.Msg == BM_INQUIRY_STARTED)
            {
                if (m_InquiryCallback != null)
                {
                    m_InquiryCallback(1, 0);
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                if (m.Msg == BM_INQUIRY_COMPLETE)
                {
                    if (m_InquiryCallback != null)
                    {
                        m_InquiryCallback(2, 0);
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                }
                else
                {
                    if (m.Msg == BM_DISCOVERY_STARTED)
                    {
                        if (m_InquiryCallback != null)
                        {
                            m_InquiryCallback(3, 0);
                        }
                        else
                        {
                            base.WndProc(ref m);
                        }
                    }
                    else
                    {
                        if (m.Msg == BM_DISCOVERY_COMPLETE)
                        {
                            if (m_InquiryCallback != null)
                            {
                                m_InquiryCallback(4, 0);
                            }
                            else
                            {
                                base.WndProc(ref m);
                            }
                        }
                        else
                        {
                            if (m.Msg == BM_STACK_DOWN)
                            {
                                if (m_InquiryCallback != null)
                                {
                                    m_InquiryCallback(5, 0);
                                }
                                else
                                {
                                    base.WndProc(ref m);
                                }
                            }
                            else
                            {
                                if (m.Msg == BM_STACK_UNLOADED)
                                {
                                    if (m_InquiryCallback != null)
                                    {
                                        m_InquiryCallback(6, 0);
                                    }
                                    else
                                    {
                                        base.WndProc(ref m);
                                    }
                                }
                                else
                                {
                                    if (m.Msg == BM_STACK_ERROR)
                                    {
                                        if (m_InquiryCallback != null)
                                        {
                                            m_InquiryCallback(7, 0);
                                        }
                                        else
                                        {
                                            base.WndProc(ref m);
                                        }
                                    }
                                    else
                                    {
                                        if (m.Msg == BM_STACK_UP)
                                        {
                                            if (m_InquiryCallback != null)
                                            {
                                                m_InquiryCallback(8, 0);
                                            }
                                            else
                                            {
                                                base.WndProc(ref m);
                                            }
                                        }
                                        else
                                        {
                                            if (m.Msg == BM_STACK_RELOADED)
                                            {
                                                if (m_InquiryCallback != null)
                                                {
                                                    m_InquiryCallback(9, 0);
                                                }
                                                else
                                                {
                                                    base.WndProc(ref m);
                                                }
                                            }
                                            else
                                            {
                                                // ToInt32 narrows the pointer-sized WParam to int;
                                                // on a 64-bit process a value outside the int range
                                                // throws OverflowException.
                                                IntPtr wParam = m.WParam;
                                                if (m.Msg == BM_DEVICE_CONNECTED)
                                                {
                                                    if (m_ConnectCallback != null)
                                                    {
                                                        m_ConnectCallback(0, wParam.ToInt32());
                                                    }
                                                    else
                                                    {
                                                        base.WndProc(ref m);
                                                    }
                                                }
                                                else
                                                {
                                                    IntPtr wParam2 = m.WParam;
                                                    if (m.Msg == BM_DEVICE_CONNECTING)
                                                    {
                                                        if (m_ConnectCallback != null)
                                                        {
                                                            m_ConnectCallback(1, wParam2.ToInt32());
                                                        }
                                                        else
                                                        {
                                                            base.WndProc(ref m);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        IntPtr wParam3 = m.WParam;
                                                        if (m.Msg == BM_DEVICE_DISCONNECTED)
                                                        {
                                                            if (m_ConnectCallback != null)
                                                            {
                                                                m_ConnectCallback(2, wParam3.ToInt32());
                                                            }
                                                            else
                                                            {
                                                                base.WndProc(ref m);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            IntPtr wParam4 = m.WParam;
                                                            IntPtr lParam = m.LParam;
                                                            // Both conditions sit in one test, so a barcode
                                                            // message with no subscriber and any unmatched
                                                            // message share the base.WndProc branch.
                                                            if (m.Msg == BM_NEW_BARCODE && m_BarcodeCallback != null)
                                                            {
                                                                m_BarcodeCallback(wParam4.ToInt32(), lParam.ToInt32());
                                                            }
                                                            else
                                                            {
                                                                base.WndProc(ref m);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }// ends if(m.Msg...)
        }

        /// <summary>
        /// Synchronized static accessors lock on the type, so concurrent add and remove calls
        /// cannot lose each other's changes. Combine and Remove build new delegates, and removing
        /// the last subscriber sets the field to null, which WndProc treats as having no handler.
        /// </summary>
        public static event WindowsCallback InquiryCallback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_InquiryCallback=(WindowsCallback)Delegate.Combine(m_InquiryCallback, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_InquiryCallback=(WindowsCallback)Delegate.Remove(m_InquiryCallback, value);
            }
        }

        /// <summary>
        /// Calls the inquiry delegate under the type lock if it is non-null; WndProc calls the
        /// fields directly instead of going through this.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [SpecialName]
        protected static void raise_InquiryCallback(int i1, int i2)
        {
            if (m_InquiryCallback != null)
            {
                m_InquiryCallback(i1, i2);
            }
        }

        /// <summary>
        /// Same locking and Combine/Remove rules as InquiryCallback, for the connect delegate.
        /// </summary>
        public static event WindowsCallback ConnectCallback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_ConnectCallback=(WindowsCallback)Delegate.Combine(m_ConnectCallback, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_ConnectCallback=(WindowsCallback)Delegate.Remove(m_ConnectCallback, value);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        [SpecialName]
        protected static void raise_ConnectCallback(int i1, int i2)
        {
            if (m_ConnectCallback != null)
            {
                m_ConnectCallback(i1, i2);
            }
        }

        /// <summary>
        /// Same locking and Combine/Remove rules as InquiryCallback, for the barcode delegate.
        /// </summary>
        public static event WindowsCallback BarcodeCallback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_BarcodeCallback=(WindowsCallback)Delegate.Combine(m_BarcodeCallback, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_BarcodeCallback=(WindowsCallback)Delegate.Remove(m_BarcodeCallback, value);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        [SpecialName]
        protected static void raise_BarcodeCallback(int i1, int i2)
        {
            if (m_BarcodeCallback != null)
            {
                m_BarcodeCallback(i1, i2);
            }
        }
    }

    /// <summary>
    /// Stores a native pointer and the parent reader; it frees nothing itself.
    /// </summary>
    public sealed class CPencil10NET {
        unsafe CPencil10* m_Device;
        /// <summary>
        /// Holding the parent keeps the reader wrapper reachable for as long as this object is.
        /// </summary>
        CBarcodeReaderNET m_Parent;

        public unsafe CPencil10NET(CPencil10* dev, CBarcodeReaderNET parent)
        {
            m_Device = dev;
            m_Parent = parent;
        }
    }
    public sealed class CPencil11NET {
        unsafe CPencil11* m_Device;
        CBarcodeReaderNET m_Parent;

        public unsafe CPencil11NET(CPencil11* dev, CBarcodeReaderNET parent)
        {
            m_Device = dev;
            m_Parent = parent;
        }
    }
    public sealed class CBL1000NET {
        unsafe CBL1000* m_Device;
        CBarcodeReaderNET m_Parent;

        public unsafe CBL1000NET(CBL1000* dev, CBarcodeReaderNET parent)
        {
            m_Device = dev;
            m_Parent = parent;
        }
    }
    public sealed partial class CBC2604NET {
        unsafe CBC2604* m_Device;
        CBarcodeReaderNET m_Parent;

        public unsafe CBC2604NET(CBC2604* dev, CBarcodeReaderNET parent)
        {
            m_Device = dev;
            m_Parent = parent;
        }

        /// <summary>
        /// Calls the ushort overload and narrows the result to its low 8 bits, so 300 becomes 44.
        /// tmo stays 0 whenever the result is not 0.
        /// </summary>
        public int GetConnectTimeOut(out byte tmo)
        {
            ushort ttmo2;
            tmo = 0;

            int retval = GetConnectTimeOut(out ttmo2);
            if (retval == 0)
            {
                tmo = (byte)ttmo2;
            }

            return retval;
        }

        /// <summary>
        /// Widening from byte means only 0 to 255 can be set through this overload.
        /// </summary>
        public int SetConnectTimeOut(byte tmo)
        {
            return SetConnectTimeOut((ushort)tmo);
        }

        public int GetListenTimeOut(out byte tmo)
        {
            ushort ttmo2;
            tmo = 0;
            int retval = GetListenTimeOut(out ttmo2);
            if (retval == 0)
            {
                tmo = (byte)ttmo2;
            }
            return retval;
        }

        public int SetListenTimeOut(byte tmo)
        {
            return SetListenTimeOut((ushort)tmo);
        }
    }
    public sealed partial class CBCM2604NET {
        unsafe CBCM2604* m_Device;
        CBarcodeReaderNET m_Parent;

        public unsafe CBCM2604NET(CBCM2604* dev, CBarcodeReaderNET parent)
        {
            m_Device = dev;
            m_Parent = parent;
        }

        /// <summary>
        /// Same narrowing as in CBC2604NET: tmo receives the low byte only when the call returns 0.
        /// </summary>
        public int GetConnectTimeOut(out byte tmo)
        {
            ushort ttmo2;
            tmo = 0;

            int retval = GetConnectTimeOut(out ttmo2);
            if (retval == 0)
            {
                tmo = (byte)ttmo2;
            }

            return retval;
        }

        public int SetConnectTimeOut(byte tmo)
        {
            return SetConnectTimeOut((ushort)tmo);
        }

        /// <summary>
        /// Low 8 bits on success, otherwise 0.
        /// </summary>
        public int GetListenTimeOut(out byte tmo)
        {
            ushort ttmo2;
            tmo = 0;

            int retval = GetListenTimeOut(out ttmo2);
            if (retval == 0)
            {
                tmo = (byte)ttmo2;
            }

            return retval;
        }

        public int SetListenTimeOut(byte tmo)
        {
            return SetListenTimeOut((ushort)tmo);
        }
    }
    /// <summary>
    /// Pairs the native module pointer with its parent reader; no release is done here.
    /// </summary>
    public sealed class CSmartModuleNET {
        unsafe CSmartModule* m_Device;
        CBarcodeReaderNET m_Parent;

        public unsafe CSmartModuleNET(CSmartModule* dev, CBarcodeReaderNET parent)
        {
            m_Device = dev;
            m_Parent = parent;
        }
    }

    /**** This managed class encapsulate the Inquiry object ****/

    public sealed class CInquiryNET
    {
        /// <summary>
        /// Lazy singleton; the constructor fetches the native inquiry object once.
        /// </summary>
        public static CInquiryNET GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new CInquiryNET();
            }
            return m_Instance;
        }

        /// <summary>
        /// The HiddenWindow events are static, so subscriptions are shared by the whole process,
        /// not kept per CInquiryNET.
        /// </summary>
        public void AddInquiryCallback(WindowsCallback c)
        {
            HiddenWindow.InquiryCallback += c;
        }

        public void RemoveInquiryCallback(WindowsCallback c)
        {
            HiddenWindow.InquiryCallback -= c;
        }


        // Set the connect status delegate
        public void AddConnectCallback(WindowsCallback c)
        {
            HiddenWindow.ConnectCallback += c;
        }

        public void RemoveConnectCallback(WindowsCallback c)
        {
            HiddenWindow.ConnectCallback -= c;
        }

        // Set the barcode delegate
        public void AddBarcodeCallback(WindowsCallback c)
        {
            HiddenWindow.BarcodeCallback += c;
        }

        public void RemoveBarcodeCallback(WindowsCallback c)
        {
            HiddenWindow.BarcodeCallback -= c;
        }

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        unsafe CInquiryNET()
        {
            m_Inquiry = Module.GetCInquiry();
        }

        private unsafe CInquiry* m_Inquiry;
        private static CInquiryNET m_Instance;
    }

    /// <summary>
    /// Holds the window and native pointers side by side; the class has no methods.
    /// </summary>
    public class ManagedLibrary
    {
        private HiddenWindow m_Wnd;
        private unsafe CInquiry* m_Inquiry;
        private unsafe CAutoConnect* m_AutoManager;
    }

    /**** This class IS the dll initialization class... ****/
    public class ManagedWrapper
    {
        /// <summary>
        /// An exception is printed to the console and reported as 0; otherwise the native result is
        /// returned unchanged.
        /// </summary>
        public static int minitialize()
        {
            int retval = 1;

            try
            {
                retval = Module.ManagedC_minitialize();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                retval = 0;
            }
            return retval;
        }

        /// <summary>
        /// Same exception handling as minitialize: the message is printed and 0 is returned.
        /// </summary>
        public static int mterminate()
        {
            int retval = 1;

            try
            {
                retval = Module.ManagedC_mterminate();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                retval = 0;
            }
            return retval;
        }
    }

    // Public constants
    public enum InquiryResult
    {
        /// <summary>
        /// First argument to inquiry subscribers; these values match the codes WndProc passes.
        /// </summary>
        BM_INQUIRY_STARTED = 1,
        BM_INQUIRY_COMPLETE = 2,
    }

    public enum DiscoveryResult
    {
        BM_DISCOVERY_STARTED = 3,
        BM_DISCOVERY_COMPLETE = 4,
    }

    /// <summary>
    /// First argument to connect subscribers; the second argument is the WParam value.
    /// </summary>
    public enum ConnectResult
    {
        BM_DEVICE_CONNECTED = 0,
        BM_DEVICE_CONNECTING = 1,
        BM_DEVICE_DISCONNECTED = 2,
    }

    /// <summary>
    /// Values 0 to 6; Dispose frees the native device only for ids in this range.
    /// </summary>
    public enum ScannerType
    {
        T_NONE = 0,
        T_PENCIL10 = 1,
        T_PENCIL11 = 2,
        T_BL1000 = 3,
        T_BC2604 = 4,
        T_BCM2604 = 5,
        T_SM = 6,
    }

    public enum ScannerMode
    {
        AUTO = 0,
        BATCH = 1,
        LAN = 2,
        MASTER = 3
    }

    /// <summary>
    /// These codes 5 to 9 go through the same inquiry delegate as the values 1 to 4, so one handler
    /// must tell all three enums apart by value.
    /// </summary>
    public enum StackResult
    {
        BT_STACK_DOWN = 5,
        BT_STACK_UNLOADED = 6,
        BT_STACK_ERROR = 7,
        BT_STACK_UP = 8,
        BT_STACK_RELOADED = 9,
    }
}
