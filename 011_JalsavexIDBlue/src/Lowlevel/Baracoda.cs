using System;
using QuaneVel;
using System.Text;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Baracoda Bluetooth management software control
	/// </summary>
	internal class Baracoda : IBluetooth, IComm
	{
		// global declaration ok
		CInquiryNET _inquiry;
		ManagedLibrary _mlib;
		CAutoConnectNET _auto;

		// local
		public const int BT_ADDR_LEN = 6;
		public const int PIN_CODE_LEN = 16;
		public const int Success = 0 ;
		public const int FAILED = 1;
		public const int INVALID_HWND = 2 ;
		public const int INVALID_PINCODE = 3 ;
		public const int INVALID_BTADDR = 4 ;
		private const int AFX_TRUE = 1;
		private const int AFX_FALSE = 0;

		// Instance variables
		private CBtDeviceNET _device = null;
		private CBarcodeReaderNET _barcodeDevice = null;
		private byte[] _peerAddress;

		#region some registration stuff
		private int instanceId;
		private InstanceRegistration iRegistration;
		private bool bInit = false;
		#endregion

		public event EventHandler OnConnected;
		public event EventHandler OnDisconnected;
		public event EventHandler OnSearchCompleted;
		public event EventHandler OnConnectFailed;

		// manual events
		private WindowsCallback inquiryCallback = null;
		private WindowsCallback deviceCallback = null;

		// logging
		 private Logging log = Logging.Instance;

		public void Init()
		{
			// setup instance registration
			iRegistration = new InstanceRegistration();
			// Registration comes first so the instance id exists before callbacks arrive, since
			// callbacks are filtered by that id.
			instanceId = iRegistration.Register();
			bInit = true;

			// create managed library
			_mlib = new ManagedLibrary();

			// first initialize the library
			if(iRegistration.isOnlyInstance())
			{
				int stat = ManagedWrapper.minitialize();
				if(stat != AFX_TRUE)
				{
					throw new IDBlueInitException(
						"Could not initialize QuaneVel wrapper");
				}
				// one time initialization of the hardware
				stat = _mlib.InitLib();
				if(stat != Success)
				{
					throw new IDBlueInitException(
						"Could not initialize QuaneVel library");
				}
			}
			else
			{
				throw new IDBlueInitException("This library does not" +
					" support multiple instances");
			}

			// create the objects
			_inquiry = CInquiryNET.GetInstance();
			// one for each thread
			_barcodeDevice = new CBarcodeReaderNET((byte)instanceId);
			// Reading is stopped right after creation, so the device starts out in raw read and
			// write use.
			_barcodeDevice.StopReading();
			_device = _barcodeDevice;
			_auto = CAutoConnectNET.GetInstance();

			// Assign sub callbacks
			inquiryCallback = new WindowsCallback(InquiryCallback);
			// The delegates are kept in fields so the same objects can be passed to the Remove
			// calls in Clean.
			_inquiry.AddInquiryCallback(inquiryCallback);

			deviceCallback = new WindowsCallback(ConnectCallback);
			_inquiry.AddConnectCallback(deviceCallback);
		}// end init

		public void Clean()
		{
			// Clean does nothing if Init never ran, so it is harmless to call after a failed or
			// skipped Init.
			if (!bInit)
				return;

			try
			{
				_inquiry.RemoveInquiryCallback(inquiryCallback);
				_inquiry.RemoveConnectCallback(deviceCallback);

				// Library teardown mirrors Init and runs only for the sole instance. Failures
				// throw into the catch below and are logged, not passed on.
				if(iRegistration.isOnlyInstance())
				{
					int stat = _mlib.CleanLib();
					if(stat != Success)
					{
						throw new ArgumentException(
							"Could not cleanup QuaneVel wrapper");
					}
					stat =
						ManagedWrapper.mterminate();
					if(stat != AFX_TRUE)
					{
						throw new ArgumentException(
							"Could not deinitialize QuaneVel wrapper");
					}
				}
				// If cleanup of the library fails, this unregister is skipped because the
				// exception jumps over it.
				iRegistration.UnRegister();
			}
			catch(Exception e)
			{
				log.error("Baracoda::Clean() error on cleanup: " + e.Message);
			}
			log.debug("Baracoda::Clean() complete");
		}// end clean method

		/// <summary>
		/// This method tells the reader to make its buffer empty
		/// </summary>
		public void Flush()
		{
			_device.CleanBuffer();
		}// end flush method


		/// <summary>
		/// Start the device search (inquiry)
		/// </summary>
		public bool StartDeviceSearch()
		{
			bool useEssentialBlue = true;
			// Both this buffer and the one passed to GetNext are sized 3 bytes.
			byte[] MinInquiryLens = new byte[3];
			return _inquiry.StartFindDevices(useEssentialBlue, MinInquiryLens);
		}// end stardevicesearch

		/// <summary>
		/// Get devices found in the last inquiry session
		/// </summary>
		/// <returns>Array of device objects</returns>
		public Device[] GetDevices()
		{
			Device[] devices;
			int sizeL =  _inquiry.Count;
			devices = new Device[sizeL];
			for(int i=0; i < sizeL; i++)
			{
				// Each address buffer holds BT_ADDR_LEN (6) bytes. A new buffer is made for every
				// device, so Device objects do not share arrays.
				byte[] bdAddr = new byte[6];
				StringBuilder nameOut = new StringBuilder();
				_inquiry.GetNext(i, nameOut, bdAddr, new byte[3]);
				devices[i] = new Device(nameOut.ToString(), bdAddr) ;
			}// end for
			return devices;
		}// end getdevices

		public int GetDeviceCount()
		{
			return _inquiry.Count;
		}

		/// <summary>
		/// Stop on going device search
		/// </summary>
		public void StopDeviceSearch()
		{
			_inquiry.StopFindDevices();
		}

		public bool BeginConnection()
		{
			_device.ConnectByAddr(DeviceAddress, CurrentPinCode, 0);
			// This flag is what lets a later state-2 callback be told apart as a failed connect
			// rather than a disconnect.
			isConnecting = true;
			return true;
		}// end start connect

		/// <summary>
		/// The MAC address of the device we want to connect to
		/// </summary>
		public byte[] DeviceAddress
		{
			get
			{
				return _deviceAddress;
			}
			set
			{
				_deviceAddress = value ;
			}
		}
		byte[] _deviceAddress;

		/// <summary>
		/// The pin code we want to use for connection
		/// </summary>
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
		string _pinCode;

		public void BeginDisconnection()
		{
			// close the socket
			_device.Disconnect();
		}// end disconenct

		/// <summary>
		/// Try to bond with a reader
		/// </summary>
		/// <returns>true if successfull</returns>
		public bool Bond(byte[] bdaddr, String pin)
		{
			return _inquiry.Bond(bdaddr, pin);
		}// end bond

		/// <summary>
		/// Remove a bond connection
		/// </summary>
		/// <returns>true if successfull</returns>
		public bool UnBond(byte[] bdaddr)
		{
			return _inquiry.UnBond(bdaddr);
		}// end unbond

		/// <summary>
		/// Read raw binary data from the wireless connection
		/// </summary>
		/// <param name="rcvBuffer">OUT: buffer to which to write the data</param>
		/// <param name="size">IN: the amount of data to receive</param>
		/// <param name="pread">Contains the amount of data that has bee nread on return</param>
		public void Read(byte[] rcvBuffer,  uint size,  out uint pread)
		{
			_device.RawRead(rcvBuffer, size, out pread, READ_TIMEOUT);
		}// end read

		/// <summary>
		/// Write raw binary data to the wireless connection
		/// </summary>
		public void Write(byte[] sndBuffer, uint size)
		{
			// The size is converted to 16 bits, so a write larger than 65535 bytes throws an
			// OverflowException.
			_device.RawWrite(sndBuffer, System.Convert.ToUInt16(size));
		}// end write


		/// <summary>
		/// The number of bytes pending in the read buffer
		/// on the device.
		/// </summary>
		public int BytesAvailable
		{
			get
			{
				// The device count is converted to int and would throw if it is above
				// int.MaxValue.
				return System.Convert.ToInt32(_device.ReadBufferLen);
			}
		}// end bytesavailable

		/// <summary>
		/// Method used to set peer address before connect
		/// </summary>
		public bool SetPeerAddr(byte[] address)
		{
			int stat=0;

			_peerAddress = address;

			// The library returns 0 for success; any other status gives false.
			stat = _device.SetPeerAddr(address);
			if(stat ==0)
				return true;
			else return false;
		}// end setpeeradds

		/// <summary>
		/// Method used to automatically connect or disconnect reader to PC
		/// </summary>
		public bool AutoConnect(bool op)
		{
			bool retValue = true;
			if(op)
			{
				retValue = (_auto.AddReader(_device)==Success)?true:false ;
			}
			else
			{
				retValue = ( _auto.RemoveReader(_device)==Success)?true:false;
			}

			return retValue;
		}// end autoConnect

		public bool Pair(byte[] bdAddr, string pinCode)
		{
			int ret = _device.Pair(bdAddr, pinCode);
			if (ret == 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Callback for device inquiry code
		/// </summary>
		/// <param name="lParam">instance id</param>
		public void InquiryCallback(int wParam, int lParam)
		{
			// The callbacks are shared, so events whose lParam is a different instance id are
			// ignored.
			if(lParam != instanceId)
			{
				// this instance doesn't want the event
				return;
			}

			switch (wParam)
			{
				case 1:
					break;
				case 2:
					// Only wParam 2, search finished, is raised. Value 1 and others are ignored.
					if(OnSearchCompleted != null)
					{
						OnSearchCompleted(this, new EventArgs() );
					}
					break;
				default:
					// nothing:
					break;
			}
		}// end inquiryCallback wrapper


		/// <summary>
		/// Callback for device connect state changes
		/// </summary>
		/// <param name="wParam">0 when connected</param>
		/// <param name="lParam">instance id</param>
		public void ConnectCallback(int wParam, int lParam)
		{
			if(lParam != instanceId)
			{
				// this instance doesn't want the event
				return;
			}

			switch (wParam)
			{
				case 0:
				{
					// The buffer is flushed as soon as the connection is up, so stale bytes are
					// not read as the first response.
					Flush();
					isConnecting = false;
					if(OnConnected != null)
					{
						OnConnected(this, new EventArgs() );
					}
				} break;
				case 1:
					break;
				case 2:
					// State 2 means failure while a connect is pending and a disconnect otherwise.
					// The flag is not cleared here, so after a failed connect the next state 2 is
					// still reported as a connect failure.
					if (isConnecting)
					{
						log.debug("Baracoda::ConnectCallback() Device connect failed");
						if(OnConnectFailed != null)
						{
							OnConnectFailed(this, new EventArgs() );
						}
					}
					else
					{
						log.debug("Baracoda::ConnectCallback() Device disconnected");
						if(OnDisconnected != null)
						{
							OnDisconnected(this, new EventArgs() );
						}
					}
				break;
			}
		}// end connetcallback

		private bool isConnecting = false;

		/// <summary>
		/// Every raw read waits at most this timeout, 100, as passed to RawRead.
		/// </summary>
		private static uint READ_TIMEOUT = 100;

		#region IComm Members

		public int Read(byte[] bytes, int count)
		{
			uint read;
			// A negative count wraps to a very large uint in this cast.
			Read(bytes, (uint)count, out read);
			return System.Convert.ToInt32(read);
		}

		public void Write(byte[] bytes)
		{
			// The whole array is written. A null array throws here before anything is sent.
			Write(bytes, (uint)bytes.Length);
		}//end write

		#endregion

		/// <summary>
		/// Description of the Bluetooth stack in use
		/// </summary>
		public string StackInformation
		{
			get
			{
				return "Baracoda (Stack Unknown)";
			}
		}// end stackinformation property
	}// end class baracoda
}// end namespace
