using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Lowlevel;
using Franson.BlueTools;

namespace Jalsavex.IDBlue.PC
{
	/// <summary>
	/// Summary description for FransonBluetooth.
	/// </summary>
	internal class FransonBluetooth : IBluetooth, IComm
	{
		Manager      manager;
		Network	     m_network;
		RemoteService  currentService;
		Stream       currentStream;
		Logging	  log;
		RemoteDevice currentDevice;
		Control parent;

		// various status indicators
		bool _autoconnect;
		Thread autoThread;
		bool _active, _isConnected;
		string _pincode;

		/// <summary>
		/// Tells if active (or has been cleaned up)
		/// </summary>
		bool Active
		{
			get{
				// Every flag is read and written under the instance lock, because the autoconnect
				// thread polls them while the UI thread changes them.
				lock(this){ return _active; }
			}
			set{	
				lock(this){ _active = value; }
			}
		}

		/// <summary>
		/// Tells if the transport is conntected
		/// </summary>
		bool IsConnected
		{
			get{
				lock(this){ return _isConnected; }
			}
			set{	
				lock(this){ _isConnected = value; }
			}
		}

		#region Constructor/Init

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="control"></param>
		public FransonBluetooth(Control control)
		{
			parent = control;
		}

		/// <summary>
		/// Called upon initialization; perform all necessary initialization
		/// and lookup work here
		/// </summary>
		public void Init()
		{
			log = Logging.Instance;

			log.info("Initializing Bluetooth Driver: Franson Bluetools");

			switch (Manager.StackID)
			{
				case StackID.MicrosoftCE5:		
					log.info("Using Stack type: Microsoft Bluetooth Stack");
					break;
				case StackID.Widcomm:	
					log.info("Using Stack type: WidComm Bluetooth Stack");
					break;
			}

			License lic = new License();
			// The license has to be assigned before Manager.GetManager is called.
			lic.LicenseKey = "YOUR_BLUETOOLS_LICENSE_KEY";
			manager = Manager.GetManager();

			manager.Parent = parent;
			// Only the first network that the manager reports is ever used.
			m_network = manager.Networks[0];
			
			// get some sort of stack version
			log.info("Stack Version: " + m_network.StackVersion.ToString());

			// register event handlers:
			m_network.DeviceDiscovered += new BlueToolsEventHandler(m_network_DeviceDiscovered);
			m_network.DeviceDiscoveryCompleted += new BlueToolsEventHandler(m_network_DeviceDiscoveryCompleted);
			m_network.DeviceDiscoveryStarted += new BlueToolsEventHandler( m_network_DeviceDiscoveryStarted);
			m_network.DeviceLost += new BlueToolsEventHandler(m_network_DeviceLost);
			m_network.Error += new BlueToolsEventHandler(m_network_Error);
			
			// Must be true before the thread starts, or DoAutoConnect's loop exits right away.
			Active = true;

			// do autoconnection
			ThreadStart start = new ThreadStart(DoAutoConnect);
			autoThread = new Thread(start);
			autoThread.Start();
		}

		/// <summary>
		/// Called on an error in the Bluetooth stack
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void m_network_Error(object sender, Franson.BlueTools.BlueToolsEventArgs eventArgs)
		{
			log.error("Bluetooth stack error detected! ");
		}

		/// <summary>
		/// Cleanup on driver shutdown
		/// </summary>
		public void Clean()
		{
			log.debug("Cleaning manager");
			Active = false;

			// wait for thread to exit
			if (autoThread != null) {
				// Waits at most 3 seconds; if the thread has not stopped, cleanup carries on
				// anyway.
				autoThread.Join(3000);
			}

			BeginDisconnection();
			if (manager != null) {
				manager.Dispose();
			}
		}


		#endregion

		#region Connection handling

		/// <summary>
		/// Begin an async connection
		/// </summary>
		public bool BeginConnection()
		{
			bool result = false;

			lock(this)
			{

				try
				{
					// currentDevice has to be set through DeviceAddress first. If it is null, the
					// exception is logged and false is returned.
					log.debug("Initiating connection to device: " + currentDevice.Address);
					// Passes true as the verbose flag, so a failure in DoConnection is logged and
					// raised as OnConnectFailed.
					result = ThreadPool.QueueUserWorkItem(new WaitCallback(DoConnection), true);
				}
				catch (Exception ex)
				{
					log.error(ex.ToString());
				}
			}

			return result;
		}

		/// <summary>
		/// Perform connection to device (depending upon configured mode)
		/// </summary>
		private void DoConnection(object stateInfo)
		{
			bool verbose = (bool)stateInfo;

			// Holds the instance lock for the whole bond and connect. This blocks the flag
			// properties, which use the same lock, until the connect finishes.
			lock(this)
			{
				try
				{
					// bond to the device first if it is not bonded yet
					if (!currentDevice.Bonded)
					{
						try 
						{
							// attempt to bond to the device
							log.debug("Current device not bonded: bonding");
							// Uses the pin stored by Bond or by CurrentPinCode; it may be null if
							// neither was set.
							currentDevice.Bond( this.CurrentPinCode );
							log.debug("Bonded established with device");
						}
						catch (BlueToolsException ex)
						{
							// ignore.  the device has probably already been bonded.  
							log.error(ex.ToString());
						}
					}

					// a serial data (SPP) service on service ID 1, which should be
					// what we need.  
					currentService = currentDevice.ConnectService(1, "SPP");
					// The stream is what Read and Write use; a non-null stream is what marks the
					// link as up for OnDisconnect.
					currentStream = currentService.Stream;

					log.debug("Established stream to device");
					RaiseConnect();
				}
				catch (Exception e)
				{
					// Autoconnect retries every 100 ms, so its failures are kept quiet. Only
					// verbose calls log and report them.
					if (verbose) 
					{
						log.error(e.ToString());
						RaiseConnectFailed();
					}
				}
			}
		}

		/// <summary>
		/// Raise connection events
		/// </summary>
		private void RaiseConnect()
		{
			IsConnected = true;
			if (parent != null) {
				object[] param = new object[2];
				param[0] = this;
				param[1] = new EventArgs();
				// Raised through the parent control's BeginInvoke so that handlers run on the UI
				// thread. With no parent control, only the flag is set.
				parent.BeginInvoke(OnConnected, param);
			}
		}

		/// <summary>
		/// Raise connection failed events
		/// </summary>
		private void RaiseConnectFailed()
		{
			IsConnected = false;
			if (parent != null) {
				object[] param = new object[2];
				param[0] = this;
				param[1] = new EventArgs();
				parent.BeginInvoke(OnConnectFailed, param);
			}
		}

		/// <summary>
		/// Called to disconnect from the device (if the device is active)
		/// </summary>
		public void BeginDisconnection()
		{
			if (currentService != null)
			{
				log.debug("Disconnecting from established connection");

				// close the underlying stream
				if (currentStream != null) {
					// The stream is closed but the reference is kept, so that OnDisconnect can
					// still see it and raise OnDisconnected.
					currentStream.Close();
				}

				// disconnect from the stream
				currentService = null;

				// always call this cause franson doesn't fire events after disconnect
				OnDisconnect();			

				// Autoconnect is turned off after disconnecting, or the polling thread would
				// reconnect at once.
				IsConnected = false;
				// turn off autoconnect
				AutoConnectEnabled = false;
			}
		}
				

		/// <summary>
		/// The autoconnect method is a bit less defined for
		/// this driver; we set a flag to attempt autoconnection
		/// </summary>
		/// <param name="enabled"></param>
		/// <returns></returns>
		public bool AutoConnect(bool enabled)
		{
			this.AutoConnectEnabled = enabled;
			return true;
		}

		/// <summary>
		/// This is the thread who manages autoconnection
		/// </summary>
		private void DoAutoConnect()
		{
			// Polls every 100 ms until Clean clears Active.
			while(Active) 
			{
				// check to see if we are currently configured to try
				// autoconnections
				if (this.AutoConnectEnabled && !IsConnected)
				{
					log.debug("Attempting autoconnection...");
					DoConnection(false);
				}
				Thread.Sleep(100);
			}
		}


		#endregion

		#region Search handling

		/// <summary>
		/// The AutoConnect option is one that is pretty generic, so 
		/// we just keep track of the flag
		/// </summary>
		private bool AutoConnectEnabled
		{
			get{
				lock(this)
				{ return _autoconnect; }
			}
			set{	
				lock(this)
				{ _autoconnect = value; }
			}
		}

		/// <summary>
		/// StartDeviceSearch; begin asynchronous device discovery
		/// </summary>
		/// <returns>whether or not the search has been initiated</returns>
		public bool StartDeviceSearch()
		{
			log.debug("Initiating device discovery");
			m_network.DiscoverDevicesAsync();
			return true;
		}

		/// <summary>
		/// StopDeviceSearch; cancel device discovery
		/// </summary>
		public void StopDeviceSearch()
		{
			log.debug("Cancelling device discovery");
			m_network.CancelDeviceDiscovery();
		}

		// various events handlers for the search
		private void m_network_DeviceDiscovered(object sender, Franson.BlueTools.BlueToolsEventArgs eventArgs)
		{
			log.debug("Device discovered!");
		}

		private void m_network_DeviceDiscoveryCompleted(object sender, Franson.BlueTools.BlueToolsEventArgs eventArgs)
		{
			log.debug("Search completed");
			if (OnSearchCompleted != null) {
				// Raised on the stack's callback thread, not marshalled to the UI the way the
				// connect events are.
				this.OnSearchCompleted(this, new EventArgs());
			}
		}

		private void m_network_DeviceDiscoveryStarted(object sender, Franson.BlueTools.BlueToolsEventArgs eventArgs)
		{
		
		}

		private void m_network_DeviceLost(object sender, Franson.BlueTools.BlueToolsEventArgs eventArgs)
		{
		}

		/// <summary>
		/// GetDevices; return the devices found
		/// </summary>
		/// <returns>An array of the wrapped device structure</returns>
		public Device[] GetDevices()
		{
			log.debug("GetDevices called; " + m_network.Devices.Length + "devices in list");
			ArrayList arr = new ArrayList();
			foreach (object _dev in m_network.Devices)
			{
				RemoteDevice remote = (RemoteDevice)_dev;
				// The library prints addresses wrapped in parentheses; they are stripped here and
				// put back in the DeviceAddress setter.
				string addr = remote.Address.ToString().Replace("(","").Replace(")","");
				Device dev = new Device(remote.Name,addr);
				arr.Add(dev);
			}
			return (Device[])arr.ToArray(typeof(Device));
		}

		/// <summary>
		/// GetDeviceCount; return the devices found
		/// </summary>
		/// <returns></returns>
		public int GetDeviceCount()
		{
			return m_network.Devices.Length;
		}


		#endregion

		#region Device methods

		/// <summary>
		/// DeviceAddress is implemented specifically for this driver.
		/// (remember that the special characters '(',')' need to be thrown out
		/// for some reason).
		/// </summary>
		public byte[] DeviceAddress
		{
			get{
				if (currentDevice == null)
				{
					return null;
				}
				else
				{
					Device device = new Device("name",this.currentDevice.Address.ToString().Replace("(","").Replace(")",""));
					return device.Address;
				}
			}
			set{
				Device dev = new Device("name",value);
				// Wraps the address in parentheses again, the form the library's Address takes.
				string addrStr = string.Format("({0})", dev.AddressStr); 
				Address addr = new Address(addrStr);
				// Setting the address replaces the current device without disconnecting an
				// existing link.
				currentDevice = m_network.ConnectDevice(addr, "unknown");
			}
		}

		/// <summary>
		/// The current pin code we have stored
		/// </summary>
		public String CurrentPinCode
		{
			get{
				return _pincode;
			}
			set{
				_pincode = value;
			}
		}

		/// <summary>
		/// Bond to the device.  When we do bonding, we get the RemoteDevice object
		/// from this driver, and make sure it's bonded with the given pin code
		/// </summary>
		/// <param name="addr">address to bond to</param>
		/// <param name="pinCode">the pinCode</param>
		/// <returns>whether or not we were successful</returns>
		public bool Bond(byte[] addr, string pinCode)
		{
			// Switches device when none is selected yet or the address differs.
			if (currentDevice == null || !new Device("name", this.DeviceAddress).Equals(addr))
			{
				this.DeviceAddress = addr;
				log.debug("Switching current device");
			}

			log.debug("Bonding to device " + currentDevice.Address );
			currentDevice.Bond(pinCode);
			// The pin is stored only after Bond succeeds, so later connections reuse it.
			_pincode = pinCode;
			return true;
		}

		/// <summary>
		/// Unbond from the device (if applicable)
		/// </summary>
		/// <param name="addr">the address to unbond from</param>
		/// <returns>whether or not we were successful</returns>
		public bool UnBond(byte[] addr)
		{
			// Switches device when none is selected yet or the address differs.
			if (currentDevice == null || !new Device("name", this.DeviceAddress).Equals(addr))
			{
				this.DeviceAddress = addr;
				log.debug("Switching current device");
			}
			log.debug("Unbonding from device " + currentDevice.Address);

			currentDevice.Unbond();
			return true;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Synchronized add and remove keep subscriptions from racing with raises on other threads.
		/// </summary>
		[method: MethodImpl(MethodImplOptions.Synchronized)] 
		public event EventHandler OnConnected;
    
		[method: MethodImpl(MethodImplOptions.Synchronized)] 
		public event EventHandler OnDisconnected;
    
		[method: MethodImpl(MethodImplOptions.Synchronized)] 
		public event EventHandler OnSearchCompleted;

		[method: MethodImpl(MethodImplOptions.Synchronized)] 
		public event EventHandler OnConnectFailed;

		#endregion

		/// <summary>
		/// Return the stackinformation
		/// </summary>
		public string StackInformation
		{
			get{
				StringBuilder sb = new StringBuilder();
				switch (Manager.StackID)
				{
					case Franson.BlueTools.StackID.MicrosoftCE5:		
						sb.Append("Microsoft Bluetooth Stack ");
						break;
					case Franson.BlueTools.StackID.Widcomm:	
						sb.Append("WidComm Bluetooth Stack");
						break;
				}
				sb.Append(", Version: " + m_network.StackVersion.ToString());
				return sb.ToString();
			}
		}

		/// <summary>
		/// If we lose the actual connection, we need to disconnect
		/// </summary>
		private void OnDisconnect()
		{
			// The null check keeps OnDisconnected to one raise per link, even when several I/O
			// calls fail at once.
			if (currentStream != null) 
			{
				log.debug("Connection lost in FransonBluetools");
				currentStream = null;
			
				if (OnDisconnected != null) {
					// Called synchronously on whichever thread found the loss, not through the
					// parent control.
					OnDisconnected(this, new EventArgs());
				}
				IsConnected = false;
			}
		}

		#region IComm Members

		public int Read(byte[] bytes, int count) {
			int result = 0;
			try 
			{
				if (currentStream != null) {
					// Returns 0 both when there is no link and when the stream has been disposed,
					// so callers cannot tell those apart from no data.
					result = currentStream.Read(bytes, 0, count);
				}			
			}
			catch (ObjectDisposedException)
			{
				OnDisconnect();
			}
			return result;
		}

		public void Write(byte[] bytes) {
			try
			{
				if (currentStream != null) {
					currentStream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (ObjectDisposedException)
			{
				OnDisconnect();
			}
		}

		public void Flush() {
			if (currentStream != null) {
				currentStream.Flush();
			}
		}

		public int BytesAvailable {
			get {
				if (currentStream != null) {
					int result=0;
					try {
						if (currentStream != null) {
							// The stream's Length is used as the count of bytes waiting to be
							// read.
							result = (int)currentStream.Length;
						}			
					}
					catch (ObjectDisposedException)
					{
						OnDisconnect();
					}
					return result;
				}
				return 0;
			}
		}

		#endregion
	}
}
