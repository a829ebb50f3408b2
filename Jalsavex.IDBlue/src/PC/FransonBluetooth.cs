/*
 * Implements the Bluetooth and byte-stream interfaces on the Franson BlueTools library. Init hooks
 * discovery events on the first network and starts a background thread that retries connecting
 * while auto-connect is on and no link is up. A connection bonds the current device with the
 * stored PIN if needed, opens its SPP service and keeps that service's stream, which Read, Write,
 * Flush and BytesAvailable then use. The active, connected and auto-connect flags are shared by
 * the caller, pool threads and the auto-connect thread, and each access locks this instance. Most
 * members need Init first, since log and m_network are set only there.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using Franson.BlueTools;
using System.Collections;
using Jalsavex.IDBlue.Common.Utils;
using System.Windows.Forms;

namespace Jalsavex.IDBlue.PC
{

	internal class FransonBluetooth : Jalsavex.IDBlue.Lowlevel.IBluetooth, Jalsavex.IDBlue.Lowlevel.IComm
	{
		private Manager manager = null;
		private Network m_network = null;
		private RemoteDevice currentDevice = null;
		private RemoteService currentService = null;
		private Stream currentStream = null;
		private Control parent = null;

		private Logging log;

		private bool _autoconnect = false;
		private Thread autoThread;
		private bool _active = false;
		
		private bool _isConnected;

		private string _pincode;

		public FransonBluetooth(Control control)
		{
			parent = control;
		}

		public void Init()
		{
			log = Logging.Instance;
			log.info("Initializing Bluetooth Driver: Franson Bluetools");

			switch (Manager.StackID)
			{
				case StackID.Microsoft:
					log.info("Using Stack type: Microsoft Bluetooth Stack");
					break;
				case StackID.Widcomm:
					log.info("Using Stack type: WidComm Bluetooth Stack");
					break;
			}

			License l = new License();
			l.LicenseKey = "YOUR-BLUETOOLS-LICENSE-KEY";

			manager = Manager.GetManager();
			manager.Parent = parent;

			// Only the first network the manager reports is used; discovery, device lookup and the
			// stack version all go through it.
			m_network = manager.Networks[0];
			log.info("Stack Version: " + m_network.StackVersion.ToString());

			m_network.DeviceDiscovered += new BlueToolsEventHandler(m_network_DeviceDiscovered);
			m_network.DeviceDiscoveryCompleted += new BlueToolsEventHandler(m_network_DeviceDiscoveryCompleted);
			m_network.DeviceDiscoveryStarted += new BlueToolsEventHandler(m_network_DeviceDiscoveryStarted);
			m_network.DeviceLost += new BlueToolsEventHandler(m_network_DeviceLost);
			m_network.Error += new BlueToolsEventHandler(m_network_Error);


			// Active must be true before the thread starts, or DoAutoConnect would find it false
			// and exit at once.
			Active = true;

			ThreadStart ts = new ThreadStart(DoAutoConnect);
			autoThread = new Thread(ts);
			autoThread.Start();
		}

		private void m_network_Error(object sender, BlueToolsEventArgs eventArgs)
		{
			log.error("Bluetooth stack error detected! " );
		}

		/// <summary>
		/// Clearing Active first makes the auto-connect loop exit at its next check, so it stops
		/// retrying while the link is torn down and the manager disposed.
		/// </summary>
		public void Clean()
		{
			log.debug("Cleaning manager");
			Active = false;
			BeginDisconnection();
			
			if (manager != null)
				manager.Dispose();

		}

		/// <summary>
		/// Returns whether the work was queued, not whether the connection succeeded; the outcome
		/// comes later through OnConnected or OnConnectFailed. With no device chosen through
		/// DeviceAddress, the null dereference is caught and logged and false is returned.
		/// </summary>
		public bool BeginConnection()
		{
			bool result = false;

			lock (this)
			{
				try
				{
					log.debug("Initiating connection to device: " + currentDevice.Address.ToString());
					// Passing true means a failed attempt here is logged and raises OnConnectFailed.
					result = ThreadPool.QueueUserWorkItem(new WaitCallback(DoConnection), true);

				}
				catch (Exception e)
				{
					log.error(e.ToString());
				}
			}

			return result;
		}

		/// <summary>
		/// Runs under the instance lock, so a manual connection and an auto-connect attempt never
		/// overlap. A bonding failure is only logged and the SPP connect is still tried; any other
		/// failure raises OnConnectFailed only when stateInfo is true, so the auto-connect loop,
		/// which passes false, retries silently.
		/// </summary>
		private void DoConnection(object stateInfo)
		{
			bool throwException = (bool) stateInfo;

			lock (this)
			{
				try
				{
					if (!currentDevice.Bonded)
					{
						try
						{
							log.debug("Current device not bonded: bonding");
							currentDevice.Bond(CurrentPinCode);
							log.debug("Bonded established with device");
						}
						catch (BlueToolsException e)
						{
							log.error(e.ToString());	
						}
					}

					currentService = currentDevice.ConnectService(1,"SPP");
					currentStream = currentService.Stream;

					log.debug("Established stream to device");
					RaiseConnect();
				}
				catch (Exception e)
				{
					if (throwException)
					{
						log.error(e.ToString());
						RaiseConnectFailed();
					}
						
				}
			}
		}

		private void RaiseConnect()
		{
			IsConnected = true;

			if (OnConnected != null)
				OnConnected(this, new EventArgs());
			
		}


		private void RaiseConnectFailed()
		{
			IsConnected = false;
			if (OnConnectFailed != null)
				OnConnectFailed(this, new EventArgs());
		}

		/// <summary>
		/// Does nothing unless a service is open. The stream is closed but not cleared, so
		/// OnDisconnect still sees it and raises OnDisconnected once; auto-connect is then switched
		/// off so the background loop does not reopen the link.
		/// </summary>
		public void BeginDisconnection()
		{
			if (currentService != null)
			{
				log.debug("Disconnecting from established connection");
				if (currentStream != null)
				    currentStream.Close();
				currentService = null;
				OnDisconnect();

				
				IsConnected = false;
				AutoConnectEnabled = false;
			}
		}

		public bool AutoConnect(bool enabled)
		{
			AutoConnectEnabled = enabled;
			return true;
		}

		/// <summary>
		/// Polls every 100 ms while Active is true and tries a quiet connection whenever
		/// auto-connect is on and no link is up, so a failing device is retried at most about ten
		/// times a second.
		/// </summary>
		private void DoAutoConnect()
		{
			while (Active)
			{
				if (AutoConnectEnabled && !IsConnected)
				{
					log.debug("Attempting autoconnection...");
					DoConnection(false);

				}
				Thread.Sleep(100);
			}

		}

		private bool Active
		{
			get
			{
				bool retVal;

				lock (this)
				{
					retVal = _active;
				}

				return retVal;

			}

			set
			{
				lock (this)
				{
					_active = value;
				}

			}
		}

		private bool IsConnected
		{
			get
			{
				bool retVal;

				lock (this)
				{
					retVal = _isConnected;
				}

				return retVal;

			}

			set
			{
				lock (this)
				{
					_isConnected = value;
				}

			}

		} 


		private bool AutoConnectEnabled
		{
			get
			{
				bool retVal;
				lock (this)
				{
					retVal = _autoconnect;
				}

				return retVal;

			}

			set
			{
				lock (this)
				{
					_autoconnect = value;
				}
				
			}
		}

		public bool StartDeviceSearch()
		{
			log.debug("Initiating device discovery");
			m_network.DiscoverDevicesAsync();
			return true;

		}

		public void StopDeviceSearch()
		{
			log.debug("Cancelling device discovery");
			m_network.CancelDeviceDiscovery();
		}

		public Device[] GetDevices()
		{
			log.debug("GetDevices called; " + m_network.Devices.Length.ToString() + "devices in list");
			ArrayList devices = new ArrayList();

			foreach (RemoteDevice device in m_network.Devices)
			{
				// Parentheses around the address text are stripped here and added back in the
				// DeviceAddress setter, which builds an Address from the text wrapped in them.
				string addr = device.Address.ToString().Replace("(","").Replace(")","");
				Device d = new Device(device.Name, addr);
				devices.Add(d);
			}
            return (Device[]) devices.ToArray(typeof(Device));
		}

		public int GetDeviceCount()
		{
			return m_network.Devices.Length;
		}

		/// <summary>
		/// The getter round-trips the current device's address text through Device to get bytes and
		/// returns null before any device is chosen. The setter goes the other way, asking the
		/// network for a device object and replacing currentDevice without touching an open stream.
		/// </summary>
		public byte[] DeviceAddress
		{
			get
			{ 
				if (currentDevice == null)
					return null;
				Device d = new Device("name", currentDevice.Address.ToString().Replace("(","").Replace(")",""));
				return d.Address;
			}
			set
			{
				Device d = new Device("name", value);
				string addr = string.Format("({0})", d.AddressStr);
				Address a = new Address(addr);
				currentDevice = m_network.ConnectDevice(a, "unknown");

			}
		}

		public string CurrentPinCode
		{
			get
			{
				return _pincode;
			}

			set
			{
				_pincode = value;
			}
		}

		/// <summary>
		/// Bonds with the given address, first making it the current device when needed, and keeps
		/// pinCode as the PIN for later connections; the result is always true, and an exception
		/// from the library is not caught here.
		/// </summary>
		public bool Bond(byte[] addr, string pinCode)
		{
			if (currentDevice == null || !new Device("name", DeviceAddress).Equals(addr))
			{
				this.DeviceAddress = addr;
				log.debug("Switching current device");
			}
			log.debug("Bonding to device " + currentDevice.Address.ToString());
			currentDevice.Bond(pinCode);
			_pincode = pinCode;
			return true;
		}

		public bool UnBond(byte[] addr)
		{
			if (currentDevice == null || !new Device("name", DeviceAddress).Equals(addr))
			{
				this.DeviceAddress = addr;
				log.debug("Switching current device");
			}
			log.debug("Unbonding from device " + currentDevice.Address.ToString());
			currentDevice.Unbond();
			return true;
		}

		public event EventHandler OnConnected;

		public event EventHandler OnDisconnected;

		public event EventHandler OnSearchCompleted;

		public event EventHandler OnConnectFailed;

		public string StackInformation
		{
			get
			{
				StringBuilder s = new StringBuilder();

				switch (Manager.StackID)
				{
					case StackID.Microsoft:
						s.Append("Microsoft Bluetooth Stack ");
						break;
					case StackID.Widcomm:
						s.Append("WidComm Bluetooth Stack");
						break;
				}
				s.Append(", Version: " + m_network.StackVersion.ToString());
				return s.ToString();
			}


		}

		/// <summary>
		/// Reads count bytes from the Bluetooth connection and puts them in the supplied byte[].
		/// </summary>
		/// <param name="bytes">out bytes.</param>
		/// <param name="count">number of bytes to read.</param>
		/// <returns>Number of bytes read.</returns>
		public int Read(byte[] bytes, int count)
		{
			// Returns 0 when no stream is open. A disposed stream counts as a lost link:
			// OnDisconnect runs and 0 is returned.
			int retVal = 0;

			try
			{
				if (currentStream != null)
					retVal = currentStream.Read(bytes, 0, count);
			}
			catch (ObjectDisposedException)
			{
				OnDisconnect();
			}

			return retVal;
		}

		/// <summary>
		/// Writes the given bytes to the Bluetooth connetion.
		/// </summary>
		/// <param name="bytes">Bytes to write.</param>
		public void Write(byte[] bytes)
		{
			try
			{
				if (currentStream != null)
					currentStream.Write(bytes, 0, bytes.Length);
			}
			catch (ObjectDisposedException)
			{
				OnDisconnect();
			}
		}

		/// <summary>
		/// Flushes the bluetooth connection.
		/// </summary>
		public void Flush()
		{
			if (currentStream != null)
				currentStream.Flush();
		}

		/// <summary>
		/// Returns the number of bytes available on the Bluetooth connection.
		/// </summary>
		/// <returns>Bytes available.</returns>
		public int BytesAvailable
		{
			get
			{
				// Stream.Length is used as the byte count; 0 comes back with no stream or after
				// the stream was disposed, which also runs OnDisconnect.
				if (currentStream != null)
				{
					
					int retVal = 0;
					
					try
					{
						if (currentStream != null)
							retVal = (int) currentStream.Length;
					}
					catch (ObjectDisposedException)
					{
						OnDisconnect();
					}

					return retVal;
				}	

				return 0;
			}
		}

		/// <summary>
		/// Acts only while a stream is held and clears it first, so repeated failures from Read,
		/// Write or BytesAvailable raise OnDisconnected just once per connection; clearing
		/// IsConnected lets the auto-connect loop try again if it is still on.
		/// </summary>
		private void OnDisconnect()
		{
			if (currentStream != null)
			{
				log.debug("Connection lost in FransonBluetools");
				currentStream = null;
				if (OnDisconnected != null)
				{
					OnDisconnected(this, new EventArgs());
				}
				IsConnected = false;
			}

		}

		private void m_network_DeviceDiscovered(object sender, BlueToolsEventArgs eventArgs)
		{
			log.debug("Device discovered!");
		}

		/// <summary>
		/// The only discovery event passed on to users; found devices are read afterwards from the
		/// network's list through GetDevices.
		/// </summary>
		private void m_network_DeviceDiscoveryCompleted(object sender,BlueToolsEventArgs eventArgs)
		{
			log.debug("Search completed");
			if (OnSearchCompleted != null)
				OnSearchCompleted(this, new EventArgs());
		}

		private void m_network_DeviceDiscoveryStarted(object sender, BlueToolsEventArgs eventArgs)
		{

		}

		private void m_network_DeviceLost(object sender, BlueToolsEventArgs eventArgs)
		{

		}
	}
}
