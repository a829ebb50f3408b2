/*
 * Holds the manager's application-wide state behind one lazily created instance. That instance
 * owns the IDBlue driver, which is built for the stack named in the BluetoothStack setting. It
 * also holds the selected device and the connection and UI flags, whose setters raise change
 * events. Connect starts a connection through the shared progress form. The driver's activation
 * and deactivation callbacks then update Connected and StatusMessage, and the UI listens to both.
 * Static properties build the data, log, help and image paths, creating folders where needed.
 * Cleanup stops auto-connect and disposes the driver, after which IDBlueDriver returns null.
 */
using System;
using System.IO;
using Jalsavex.IDBlue;
using Jalsavex.Manager.Data;
using Jalsavex.Manager.Controls;
using System.Windows.Forms;
using System.Configuration;
using System.Diagnostics;
using Jalsavex.Manager.UI.BalloonWindow;

namespace Jalsavex.Manager
{
	public class Registry
	{
		#region Events
		public event EventHandler		AutoconnectChanged;
		public event EventHandler		ConnectedChanged;
		public event EventHandler		EnableControlsChanged;
		public event EventHandler		StatusMessageChanged;
		public event EventHandler		PowerDownChanged;
		#endregion

		#region Members
		private const string HELP_FILENAME = "IDBlueManagerV2.0_UsersGuide.pdf";

		/// <summary>
		/// Created by the first GetInstance call and returned by every later one.
		/// </summary>
		protected static Registry		m_instance = null;
		private IDBlueNET				m_driver = null;
		private Device					m_device = null;
		private bool					m_autoconnect = false;
		private bool					m_connected = false;
		private bool					m_enablecontrols = true;
		private string 					m_statusMsg = "Disconnected";
		private bool					m_powerdown = false;
		private DeviceInfo				m_deviceinfo;
		private MainForm				m_mainform;

		private object m_lock = new object();
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Protected so that instances come only from GetInstance. Inside the designer it returns
		/// early, leaving m_driver and m_deviceinfo null.
		/// </summary>
		protected Registry()
		{
			// in the middle of designing?
			if (System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv")
				return;

			// A missing or unrecognised BluetoothStack setting falls through to Bluetooth, the
			// library's automatic choice of stack.
			string stackType = ConfigurationSettings.AppSettings["BluetoothStack"];
			IDBlueConnectionMethod method;

			switch (stackType)
			{
				case "Baracoda":
					method = IDBlueConnectionMethod.Baracoda;
					break;
				case "Franson":
					method = IDBlueConnectionMethod.Franson;
					break;
				case "Default":
				default:
					method = IDBlueConnectionMethod.Bluetooth;
					break;
			}

			this.m_driver = new IDBlueNET(method);
			if (m_driver == null)
				throw new Exception("Could not initialize IDBlue Driver.");

			// The driver reports connects and disconnects only through these two callbacks, and
			// they are what change Connected and StatusMessage.
			this.m_driver.OnDeviceActivated		+= new DeviceActivated(m_driver_OnDeviceActivated);
			this.m_driver.OnDeviceDeactivated	+= new DeviceDeactivated(m_driver_OnDeviceDeactivated);

			this.m_deviceinfo = DeviceInfo.Instance;
			// Illegal device-info values are shown to the user in a modal message dialog.
			this.m_deviceinfo.OnIllegalValue += new System.EventHandler(m_deviceinfo_OnIllegalValue);
		}

		/// <summary>
		/// Turns auto-connect off before disposing the driver. Any exception is swallowed so
		/// shutdown carries on. The field is nulled so that later Connect and Disconnect calls skip
		/// the driver.
		/// </summary>
		public void Cleanup()
		{
			try
			{
				if (this.m_driver != null)
				{
					this.m_driver.AutoConnect(false);
					this.m_driver.Dispose();
					this.m_driver = null;
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region Accessors
		/// <summary>
		/// Creates the instance on first use, running the driver setup above, and reuses it
		/// afterwards.
		/// </summary>
		public static Registry GetInstance()
		{
			if (m_instance == null)
				m_instance = new Registry();
			return m_instance;
		}

		public IDBlueNET IDBlueDriver
		{
			get { return this.m_driver; }
		}

		/// <summary>
		/// The per-user application data folder plus a fixed subfolder, created on each read if
		/// absent, so callers can write into it directly.
		/// </summary>
		public static string PersistentStorePath
		{
			get
			{
				string m_appData = string.Empty;

				m_appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				m_appData += @"\Jalsavex Innovations\Manager\";
				if (!Directory.Exists(m_appData))
				{
					Directory.CreateDirectory(m_appData);
				}

				return m_appData;
			}
		}

		/// <summary>
		/// Built from the current working directory, not the executable's folder, so it moves if
		/// the process changes directory. Whether the file exists is not checked.
		/// </summary>
		public static string HelpFilePath
		{
			get
			{
				string pdf = string.Empty;

				pdf = Environment.CurrentDirectory + @"\..\documentation\";
				pdf += HELP_FILENAME;
				return pdf;
			}
		}
			
		public static string IDBlueWebpageURL
		{
			get
			{
				return "http://www.jalsavex.example/Products/idblue.asp";
			}
		}

		public static string IDBlueFaqURL
		{
			get
			{
				return "http://www.jalsavex.example/Products/idblue_faq.asp";
			}
		}
		
		/// <summary>
		/// Uses the same folder as PersistentStorePath, creating it first, with the log file name
		/// appended.
		/// </summary>
		public static string LogFilePath
		{
			get
			{
				string m_appData = string.Empty;

				m_appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				m_appData += @"\Jalsavex Innovations\Manager\";
				if (!Directory.Exists(m_appData))
				{
					Directory.CreateDirectory(m_appData);
				}
				m_appData += "\\log.txt";

				return m_appData;
			}
		}

		/// <summary>
		/// Unlike the other paths, this one is anchored at the executable's startup folder.
		/// </summary>
		public static string ImagePath
		{
			get
			{
				// Built with the system's separator: the pictures are opened natively (Image.FromFile),
				// where Mono maps no backslashes.
				string imgdir = Path.Combine(Application.StartupPath, "images") + Path.DirectorySeparatorChar;
				if (!Directory.Exists(imgdir))
					Directory.CreateDirectory(imgdir);

				return imgdir;
			}
		}

		public Device SelectedDevice
		{
			get { return this.m_device; }
			set { this.m_device = value; }
		}
		
		
		/// <summary>
		/// Every assignment raises AutoconnectChanged, even an unchanged value. Connect reads this
		/// flag to choose between driver auto-connect and a single connection attempt.
		/// </summary>
		public bool Autoconnect
		{
			get { return this.m_autoconnect; }
			set 
			{ 
				this.m_autoconnect = value;
				if (AutoconnectChanged != null)
					AutoconnectChanged(this, new EventArgs());
			}
		}

		public bool PowerDown
		{
			get { return this.m_powerdown; }
			set
			{
				this.m_powerdown = value;
				if (this.PowerDownChanged != null)
					this.PowerDownChanged(this, new EventArgs());
			}
		}
			
		/// <summary>
		/// Assigned by the driver callbacks; every assignment raises ConnectedChanged, so listeners
		/// can see the same value twice.
		/// </summary>
		public bool Connected
		{
			get { return this.m_connected; }
			set 
			{ 
				this.m_connected = value;
				if (ConnectedChanged != null)
					ConnectedChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Only stores the flag and raises EnableControlsChanged; the listeners decide what
		/// enabling means.
		/// </summary>
		public bool EnableControls
		{
			get { return this.m_enablecontrols; }
			set
			{
				this.m_enablecontrols = value;
				if (this.EnableControlsChanged != null)
					this.EnableControlsChanged(this, new EventArgs());
			}
		}

		public MainForm	MainForm
		{
			get { return this.m_mainform; }
			set { m_mainform = value; }
		}
		#endregion

		#region Public Method

		/// <summary>
		/// Starts a connection and returns at once; success is signalled later through
		/// m_driver_OnDeviceActivated. It needs a selected device, a driver and no current
		/// connection. In any other case it only shows a dialog asking for a device.
		/// </summary>
		public void Connect()
		{
			if (m_device != null && m_driver != null && !this.Connected)
			{
				MasterProgressForm m_pf = Jalsavex.Manager.Controls.MasterProgressForm.Instance;
				// Subscribed once: the progress form is shared, and a handler added at every connect
				// would cancel and then connect again.
				m_pf.ActionCancelled -= new System.EventHandler(OnConnectionCancelled);
				m_pf.ActionCancelled += new System.EventHandler(OnConnectionCancelled);
				// The progress form is shown as cancellable; its cancel button reaches
				// OnConnectionCancelled.
				m_pf.IsCancellable = true;
				m_pf.Show();

				this.StatusMessage = "Attempting to connect to " + m_device.Name + " (" + m_device.AddressStr + ")";
				m_pf.PrintMsg(this.StatusMessage + "...");

				// With auto-connect on, the driver gets the address and connects by itself;
				// otherwise BeginConnection makes one attempt with that address.
				if (this.m_autoconnect == true)
				{
					this.m_driver.DeviceAddress = this.m_device.Address;
					this.m_driver.AutoConnect(true);
				}
				else
				{
					this.m_driver.DeviceAddress = this.m_device.Address;
					this.m_driver.BeginConnection();
				}
				//change the state of connection button.
				if (this.m_mainform != null)
					this.m_mainform.SetConnectButtonState("cancel");
			}
			else
				new MessageForm(m_mainform, "Please select a device from 'My Devices'.").ShowDialog();

		}

		/// <summary>
		/// Does nothing unless connected. Auto-connect is switched off first when it was on, so the
		/// driver is not left set to reconnect. Connected and StatusMessage change only when the
		/// driver then reports deactivation.
		/// </summary>
		public void Disconnect()
		{
			if (this.m_driver != null)
			{
				if (this.Connected == true)
				{
					if (this.m_autoconnect == true)
						this.m_driver.AutoConnect(false);
					
					this.m_driver.Disconnect();
				}
			}
		}
		#endregion
		#region Get/Set Status Message

		/// <summary>
		/// Starts as "Disconnected"; each assignment raises StatusMessageChanged.
		/// </summary>
		public string StatusMessage
		{
			get { return this.m_statusMsg; }
			set 
			{ 
				this.m_statusMsg = value;
				if (this.StatusMessageChanged != null)
					this.StatusMessageChanged(this, new EventArgs());
			}
		}

		public DeviceInfo DeviceInfo
		{
			get { return this.m_deviceinfo; }
			set { this.m_deviceinfo = value; }
		}
		#endregion
		/// <summary>
		/// Runs when the driver reports a connection. It first sets the device clock to local time,
		/// ignoring a property error so the connection is still recorded. Connected becomes true
		/// even with no selected device, but the status text and the "success!" header appear only
		/// when one is selected.
		/// </summary>
		private void m_driver_OnDeviceActivated()
		{
			if (this.m_driver != null)
			{
				try
				{
					this.m_driver.Timestamp = System.DateTime.Now;
				}
				catch (Jalsavex.IDBlue.IDBluePropertyErrorException)
				{
				}
			}

			this.Connected = true;
			if (this.m_device != null)
			{
				string screenmsg = "Connected to " + m_device.Name + " (" + m_device.AddressStr + ")";
				this.StatusMessage = screenmsg;
				MasterProgressForm m_pf = Jalsavex.Manager.Controls.MasterProgressForm.Instance;
				m_pf.PrintHeader("success!\r\n");
			}
				
		}

		/// <summary>
		/// Returns Connected and StatusMessage to their starting values.
		/// </summary>
		private void m_driver_OnDeviceDeactivated()
		{
			this.Connected = false;
			this.StatusMessage = "Disconnected";
		}

		private void m_deviceinfo_OnIllegalValue(object sender, EventArgs e)
		{
			new MessageForm(null, "Error: " + e.ToString()).ShowDialog();
		}

		/// <summary>
		/// A cancel on the progress form is passed to the main form's connect handler, so MainForm
		/// must have been assigned.
		/// </summary>
		private void OnConnectionCancelled(object sender, System.EventArgs e)
		{
			m_mainform.ConnectClicked();
		}		
	}
}
