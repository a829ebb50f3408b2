using System;

using CyraRio;
using Jalsavex.IDBlue.Common.Utils;
using System.Windows.Forms;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// The following object is intended to be used for talking over a connection based
	/// device such as serial port or other device that has some guaranteed transfered
	/// two way communication.
	/// </summary>
	public class Baracoda : BaracodaWindow, IBluetooth, IComm
	{
		private byte[] _deviceAddress;
		private string _pinCode;

		private int hWnd = 0;
		private bool isConnecting = false;

		public static int BT_ADDR_LEN = 6;
		public static int PIN_CODE_LEN = 16;
		public static int Success = 0;
		public static int FAILED = 1;
		public static int INVALID_HWND = 2;
		public static int INVALID_PINCODE = 3;
		public static int INVALID_BTADDR = 4;

		private class ConnectInfo
		{
			public byte[] address;
			public string pinCode;
		}

		public Baracoda()
		{
		}

		public void Init()
		{
			// The SDK posts its events to this window handle, which drives the overridden
			// callbacks below.
			BaracodaAccess.Init(Hwnd.ToInt32());

		}

		public void Clean() 
		{
			BaracodaAccess.Autoconnect(false);
			BaracodaAccess.Clean();

		}

		/// <summary>
		/// Connects to the device specified by DeviceAddress
		/// </summary>
		public bool BeginConnection()
		{		
			// Set so that a disconnect before DeviceConnected is reported as OnConnectFailed.
			isConnecting = true;
			int retVal = BaracodaAccess.ConnectByAddr(this.DeviceAddress, CurrentPinCode,0);
			// A true result only means the request was accepted; the outcome comes through the
			// events.
			return (retVal == Success);
		}

		/// <summary>
		/// Disconnect from a device 
		/// </summary>
		public void BeginDisconnection()
		{
			BaracodaAccess.Disconnect();
		}

		/// <summary>
		/// Checks / unchecks auto connect device
		/// </summary>
		public bool AutoConnect(bool enabled)
		{
			int result = 0;
			if (enabled)
			{
				// The stack auto-connects to its peer with the link of a bond, so the device is
				// bonded with its PIN and made the peer first.
				BaracodaAccess.Bond(this.DeviceAddress, CurrentPinCode);
				BaracodaAccess.SetPeerAddr(this.DeviceAddress);
			}
			result = BaracodaAccess.Autoconnect(enabled);
			if (result == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Device sarch 
		/// </summary>
		public bool StartDeviceSearch()
		{
			Boolean result = true;	
			// An empty three byte class of device is passed with the flag set to true.
			Byte[] cod = new byte[3];

			return BaracodaAccess.StartFindDevices(result, cod);
		}

		public void StopDeviceSearch()
		{
			BaracodaAccess.StopFindDevices();
		}

		public Device[] GetDevices()
		{
			Device[] list;
			int count = GetDeviceCount();
			list = new Device[count];
			for(int i=0; i<count; i++)
			{
			   Byte[] name = new Byte[256];
			   Byte[] addr = new Byte[6];
			   BaracodaAccess.GetNext(i, name, addr, null);

			   System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			   string dName = encoding.GetString(name, 0, name.Length);
			   // Removes the trailing NUL padding from the fixed 256 byte name buffer.
			   dName = dName.TrimEnd(new char[1]);
			   list[i] = new Device(dName, addr);
			}

			return list;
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

		/// <summary>
		/// When a connection has been made to a connection based device created using
		/// the Comm object OnConnected is fired for the Comm object.
		/// </summary>
		public event EventHandler OnConnected;

		/// <summary>
		/// When a device is disconnected this event is fired
		/// </summary>
		public event EventHandler OnDisconnected;

		/// <summary>
		/// When a inquiry is completed this event is fired
		/// </summary>
		public event EventHandler OnSearchCompleted	;

		/// <summary>
		/// When the connection creation is not successfull this event is fired for the Comm device.
		/// This Event is not enabled for connectionless devices.
		/// </summary>
		public event EventHandler OnConnectFailed;

		public int Read(byte[] bytes, int count)
		{
			uint bytes_read = new uint();
			uint bytes2read = (uint) count;
			// Reading is stopped before every raw read and write so the SDK does not take the
			// incoming bytes.
			BaracodaAccess.StopReading();
			// The last argument is a 100 timeout; fewer bytes than asked for may come back.
			BaracodaAccess.RawRead(bytes,bytes2read, out bytes_read, 100);
			return Convert.ToInt32(bytes_read);

		}

		public void Write(byte[] bytes)
		{
			BaracodaAccess.StopReading();
			// The length is converted to UInt16, so arrays longer than 65535 bytes throw
			// OverflowException.
			BaracodaAccess.RawWrite(bytes, Convert.ToUInt16(bytes.Length));
		}

		public void  Flush()
		{
			BaracodaAccess.CleanBuffer();
			
		}

		/// <summary>
		/// Returns the number of bytes available on the Bluetooth connection.
		/// </summary>
		/// <returns>Bytes available.</returns>
		public int BytesAvailable
		{
			get{return Convert.ToInt32(BaracodaAccess.GetReadBufferLen());}
		}

		public override void DeviceConnected()
		{
			isConnecting = false;
			if (OnConnected != null)
				OnConnected(this, new EventArgs());
		}

		public override void DeviceDisconnected()
		{
			// A disconnect during a connect attempt counts as a failed connection, not a
			// disconnection.
			if (isConnecting)
			{
				if (OnConnectFailed != null)
					OnConnectFailed(this, new EventArgs());
			}
			else if (OnDisconnected != null)
			{
				OnDisconnected(this, new EventArgs());

			}
			// Always cleared so the next disconnect is reported as a normal one.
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

		public string StackInformation
		{
			get {return "Baracoda PPC";}
		}
	}
}
