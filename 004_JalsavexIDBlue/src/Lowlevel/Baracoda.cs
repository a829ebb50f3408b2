using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Properties;
using System.Text;


using CyraRio;

namespace Jalsavex.IDBlue.Lowlevel
{
    /// <summary>
    /// Baracoda BluetoothComm Access. Responsible for maintaining communications across a BT connection
    /// and fulfilling requests contained by RFIDProtocol.cs
    /// </summary>
    public class Baracoda : BaracodaWindow, IBluetooth, IComm
    {
        /// <summary>
        /// Return codes from BaracodaAccess calls are compared against these values.
        /// </summary>
        public static int
            BT_ADDR_LEN = 6, // Bluetooth address is 48 bits or 6 bytes.
            PIN_CODE_LEN = 16, // Maximum pin code length
            Success = 0,
            FAILED = 1,
            INVALID_HWND = 2,
            INVALID_PINCODE = 3,
            INVALID_BTADDR = 4;

        private int hWnd;
        private bool isConnecting;
        private byte[] _deviceAddress;
        private string _pinCode;

        public Baracoda()
        {
        }

        #region IBluetooth Members

        /// <summary>
        /// Initializes the comm stack.
        /// </summary>
        public void Init()
        {
            // Pass the window handle to the wrapper so we can get window messages
            BaracodaAccess.Init(Hwnd.ToInt32());            
        }

        public void Clean()
        {
            BaracodaAccess.Autoconnect(false);
            BaracodaAccess.Clean();
        }

        /// <summary>
        /// Attempt to begin a connection to the given device. 
        /// </summary>
        /// <returns> If the call succeeded... as far as parameters are concerned </returns>
        public bool BeginConnection()
        {
            isConnecting = true;
            int val = BaracodaAccess.ConnectByAddr(DeviceAddress, CurrentPinCode, 0);
            return (val == Success);
        }

        /// <summary>
        /// Disconnect the device. 
        /// </summary>
        public void BeginDisconnection()
        {
            int val = BaracodaAccess.Disconnect();
            return;
        }
        public bool AutoConnect(bool enabled)
        {
            int val = 0;
            val = BaracodaAccess.Autoconnect(enabled);
            if (val == Success)
                return true;

            return false;
        }

        public bool StartDeviceSearch()
        {
            // A forced search with an all-zero 3-byte uuid.
            bool forcedSearch = true;
            byte[] uuid = new byte[] { 0, 0, 0 };
            return BaracodaAccess.StartFindDevices(forcedSearch, uuid);
        }

        public void StopDeviceSearch()
        {
            BaracodaAccess.StopFindDevices();
        }

        /// <summary>
        /// Device[] must remain the output of this function since we can't call back to managed code
        /// </summary>
        /// <returns></returns>
        public Device[] GetDevices()
        {
            int nbDevices = GetDeviceCount();
            Device[] dev = new Device[nbDevices];

            for (int cpt = 0; cpt < nbDevices; cpt++)
            {
                byte[] name = new byte[256];
                byte[] btAddr = new byte[BT_ADDR_LEN];
                BaracodaAccess.GetNext(cpt, name, btAddr, null);

                // Process the device name
                ASCIIEncoding ascii = new ASCIIEncoding();
                string s = ascii.GetString(name, 0, name.Length);
                s = s.TrimEnd('\0');
                dev[cpt] = new Device(s, btAddr);
            }

            return dev;
        }

        public int GetDeviceCount()
        {
            return BaracodaAccess.GetInquiryCount();
        }

        public byte[] DeviceAddress
        {
            get
            {
                return _deviceAddress;
            }
            set
            {
                _deviceAddress = value;
            }
        }

        public string CurrentPinCode
        {
            get
            {
                return _pinCode;
            }
            set
            {
                _pinCode = value;
            }
        }

        public bool Bond(byte[] addr, string pinCode)
        {
            return BaracodaAccess.Bond(addr, pinCode);
        }

        public bool UnBond(byte[] addr)
        {
            return BaracodaAccess.UnBond(addr);
        }
        #endregion


        #region IBluetooth Similar asynchronous callbacks

        // Device connected
        public event EventHandler OnConnected;
        // Device disconnected
        public event EventHandler OnDisconnected;
        // Device search has completed
        public event EventHandler OnSearchCompleted;
        // Device connection failed
        public event EventHandler OnConnectFailed;
        #endregion

        #region IComm Members

        /// <summary>
        /// Reads from the inbound serial connection. Returns number of bytes that were read
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public int Read(byte[] bytes, int count)
        {
            // Must call this first to ensure read is blocking
            // as it appears to have important impact on whether
            // or not serial is processed, particularly if we
            // are in disconnected mode
            BaracodaAccess.StopReading();

            uint bytesRead = new uint();
            uint countTmp = Convert.ToUInt32(count);
            BaracodaAccess.RawRead(bytes, countTmp, ref bytesRead, 100);
            // 100 is roughly same timeout as MS serial port default
            // rts/dtr is none
            // in 150 or 200 we didn't get any data from a button send
            int bytesReadInt = Convert.ToInt32(bytesRead);

            return bytesReadInt;
        }

        public void Write(byte[] bytes)
        {
            // Must call this first to ensure read is blocking
            // as it appears to have important impact on whether
            // or not serial is processed, particularly if we
            // are in disconnected mode
            BaracodaAccess.StopReading();

            // Convert.ToUInt16 throws once the buffer is longer than 65535 bytes.
            BaracodaAccess.RawWrite(bytes, Convert.ToUInt16(bytes.Length));
        }

        public void Flush()
        {
            BaracodaAccess.CleanBuffer();
        }

        public int BytesAvailable
        {
            get
            {
                return Convert.ToInt32(BaracodaAccess.GetReadBufferLen());
            }
        }

        #endregion

        #region BaracodaWindow Overrides

        public override void DeviceConnected()
        {
            isConnecting = false;
            if (OnConnected != null)
                OnConnected(this, new EventArgs());
        }

        /// <summary>
        /// The isConnecting flag decides which event is raised, and it is cleared in both cases.
        /// </summary>
        public override void DeviceDisconnected()
        {
            if (isConnecting)
            {
                if (OnConnectFailed != null)
                    OnConnectFailed(this, new EventArgs());
            }
            else
            {
                if (OnDisconnected != null)
                    OnDisconnected(this, new EventArgs());
            }
            isConnecting = false;
        }

        public override void InquiryComplete()
        {
            if (OnSearchCompleted != null)
                OnSearchCompleted(this, new EventArgs());
        }

        public override void StackError()
        {
            Logging.Instance.error("Stack error reported by Baracoda Access");
        }

        public override void StackReloaded()
        {
            Logging.Instance.error("Stack reloaded reported by Baracoda Access");
        }
        #endregion

        public string StackInformation { get { return "Baracoda PPC"; } }

        private class ConnectInfo
        {
            public byte[] address;
            public string pinCode;

            public ConnectInfo()
            {
            }
        }
    }
}
