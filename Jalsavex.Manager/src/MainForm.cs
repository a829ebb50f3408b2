/*
 * Runs the IDBlue Manager. Main shows the splash and starts this window. The window loads the My
 * Devices list from Devices.xml, rewrites that file on every change and passes the selected row to
 * the shared Registry as SelectedDevice. The three screen controls share panelScreen, with one
 * visible at a time, and are left and entered through IControl. Registry events can arrive on
 * other threads, so their handlers are re-posted to the UI thread before they touch controls.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalsavex.IDBlue;
using Jalsavex.Manager.Controls;
using Jalsavex.Manager.Data;

namespace Jalsavex.Manager
{
	/// <summary>
	/// The Manager's main window: My Devices (the readers a search finds, kept in Devices.xml in
	/// the persistent store), the connection, and the three screens, shown one at a time.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The main window, over which the shared progress form is placed.
		/// </summary>
		public static Form Form = null;

		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Button btnFirmware;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Button btnTagSetup;
		private System.Windows.Forms.Panel panelDevices;
		private System.Windows.Forms.Label lblDevices;
		private System.Windows.Forms.ListView lvDevices;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.CheckBox chkAutoconnect;
		private System.Windows.Forms.CheckBox chkPowerDown;
		private System.Windows.Forms.Button btnConnect;
		private System.Windows.Forms.Panel panelScreen;
		private System.Windows.Forms.Label lblStatus;
		private FirmwareControl firmwareControl;
		private TestControl testControl;
		private TagSetupControl tagSetupControl;

		/// <summary>
		/// The shared Registry instance. This form subscribes to its events and feeds it the
		/// selected device and the two check boxes.
		/// </summary>
		private Registry m_registry;
		/// <summary>
		/// Starts empty and is replaced when LoadDevices reads the file.
		/// </summary>
		private IDBlueDeviceList m_devices = new IDBlueDeviceList();
		/// <summary>
		/// Null until the first ShowScreen, which runs from MainForm_Load.
		/// </summary>
		private IControl m_current = null;
		// "connect", "disconnect" or "cancel" (while a connection is being made).
		private string m_connectState = "connect";

		[STAThread]
		static void Main()
		{
			SplashForm.Showasyncsplash(3000, 0.05, 50);
			// The splash comes up on its own thread; it is closed once the main window loads.
			for (int i = 0; i < 200 && (SplashForm.FormRef == null || !SplashForm.FormRef.IsHandleCreated); i++)
				Thread.Sleep(10);
			// The window starts whether or not the splash handle appeared during the wait, which
			// is at most 200 polls of 10 ms, or about 2 seconds.
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			InitializeComponent();
			Form = this;

			m_registry = Registry.GetInstance();
			// The registry is given this form before anything can raise its events.
			m_registry.MainForm = this;
			m_registry.StatusMessageChanged += new EventHandler(m_registry_StatusMessageChanged);
			m_registry.EnableControlsChanged += new EventHandler(m_registry_EnableControlsChanged);
			m_registry.ConnectedChanged += new EventHandler(m_registry_ConnectedChanged);
			m_registry.AutoconnectChanged += new EventHandler(m_registry_AutoconnectChanged);
			m_registry.PowerDownChanged += new EventHandler(m_registry_PowerDownChanged);
			m_registry.IDBlueDriver.OnSearchComplete += new SearchComplete(m_driver_OnSearchComplete);
			// The handler updates the label only on later changes, so the current message is
			// copied here.
			lblStatus.Text = m_registry.StatusMessage;

			// Must come after the registry is set, because ShowDevices clears
			// m_registry.SelectedDevice.
			LoadDevices();
		}

		private static string DeviceListPath
		{
			// The store path is joined with no separator added, so it must end in one.
			get { return Registry.PersistentStorePath + "Devices.xml"; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Each screen button's Tag holds its screen control, which screenButton_Click reads. The
		/// buttons sit at X 208, 336 and 464, and all three screens start hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.btnFirmware = new System.Windows.Forms.Button();
			this.btnTest = new System.Windows.Forms.Button();
			this.btnTagSetup = new System.Windows.Forms.Button();
			this.panelDevices = new System.Windows.Forms.Panel();
			this.lblDevices = new System.Windows.Forms.Label();
			this.lvDevices = new System.Windows.Forms.ListView();
			this.btnSearch = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.chkAutoconnect = new System.Windows.Forms.CheckBox();
			this.chkPowerDown = new System.Windows.Forms.CheckBox();
			this.btnConnect = new System.Windows.Forms.Button();
			this.panelScreen = new System.Windows.Forms.Panel();
			this.lblStatus = new System.Windows.Forms.Label();
			this.firmwareControl = new FirmwareControl();
			this.testControl = new TestControl();
			this.tagSetupControl = new TagSetupControl();
			this.panelDevices.SuspendLayout();
			this.panelScreen.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(8, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(192, 24);
			this.lblTitle.Text = "IDBlue Manager";
			// 
			// btnFirmware, btnTest, btnTagSetup
			// 
			Button[] screenButtons = { this.btnFirmware, this.btnTest, this.btnTagSetup };
			Control[] screens = { this.firmwareControl, this.testControl, this.tagSetupControl };
			string[] screenNames = { "Firmware Update", "Asset Demo", "Tag Configuration" };
			for (int i = 0; i < screenButtons.Length; i++)
			{
				screenButtons[i].BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
				screenButtons[i].Location = new System.Drawing.Point(208 + i * 128, 8);
				screenButtons[i].Size = new System.Drawing.Size(120, 24);
				screenButtons[i].Tag = screens[i];
				screenButtons[i].Text = screenNames[i];
				screenButtons[i].Click += new System.EventHandler(this.screenButton_Click);
			}
			// 
			// panelDevices
			// 
			this.panelDevices.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(123)), ((System.Byte)(136)), ((System.Byte)(170)));
			this.panelDevices.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelDevices.Controls.Add(this.lblDevices);
			this.panelDevices.Controls.Add(this.lvDevices);
			this.panelDevices.Controls.Add(this.btnSearch);
			this.panelDevices.Controls.Add(this.btnRemove);
			this.panelDevices.Controls.Add(this.chkAutoconnect);
			this.panelDevices.Controls.Add(this.chkPowerDown);
			this.panelDevices.Controls.Add(this.btnConnect);
			this.panelDevices.Location = new System.Drawing.Point(8, 40);
			this.panelDevices.Name = "panelDevices";
			this.panelDevices.Size = new System.Drawing.Size(192, 400);
			// 
			// lblDevices
			// 
			this.lblDevices.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDevices.ForeColor = System.Drawing.Color.White;
			this.lblDevices.Location = new System.Drawing.Point(8, 8);
			this.lblDevices.Name = "lblDevices";
			this.lblDevices.Size = new System.Drawing.Size(136, 23);
			this.lblDevices.Text = "My Devices";
			// 
			// lvDevices
			// 
			this.lvDevices.Columns.Add("Name", 80, HorizontalAlignment.Left);
			this.lvDevices.Columns.Add("Address", 90, HorizontalAlignment.Left);
			this.lvDevices.FullRowSelect = true;
			this.lvDevices.HideSelection = false;
			this.lvDevices.Location = new System.Drawing.Point(8, 32);
			this.lvDevices.MultiSelect = false;
			this.lvDevices.Name = "lvDevices";
			this.lvDevices.Size = new System.Drawing.Size(174, 200);
			this.lvDevices.View = System.Windows.Forms.View.Details;
			this.lvDevices.SelectedIndexChanged += new System.EventHandler(this.lvDevices_SelectedIndexChanged);
			// 
			// btnSearch
			// 
			this.btnSearch.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnSearch.Location = new System.Drawing.Point(8, 240);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(80, 24);
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnRemove.Location = new System.Drawing.Point(102, 240);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(80, 24);
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// chkAutoconnect
			// 
			this.chkAutoconnect.ForeColor = System.Drawing.Color.White;
			this.chkAutoconnect.Location = new System.Drawing.Point(8, 280);
			this.chkAutoconnect.Name = "chkAutoconnect";
			this.chkAutoconnect.Size = new System.Drawing.Size(174, 24);
			this.chkAutoconnect.Text = "Auto-connect";
			this.chkAutoconnect.CheckedChanged += new System.EventHandler(this.chkAutoconnect_CheckedChanged);
			// 
			// chkPowerDown
			// 
			this.chkPowerDown.ForeColor = System.Drawing.Color.White;
			this.chkPowerDown.Location = new System.Drawing.Point(8, 304);
			this.chkPowerDown.Name = "chkPowerDown";
			this.chkPowerDown.Size = new System.Drawing.Size(174, 24);
			this.chkPowerDown.Text = "Power down on disconnect";
			this.chkPowerDown.CheckedChanged += new System.EventHandler(this.chkPowerDown_CheckedChanged);
			// 
			// btnConnect
			// 
			this.btnConnect.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnConnect.Location = new System.Drawing.Point(8, 344);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(174, 32);
			this.btnConnect.Text = "Connect";
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			// 
			// panelScreen
			// 
			this.panelScreen.Controls.Add(this.firmwareControl);
			this.panelScreen.Controls.Add(this.testControl);
			this.panelScreen.Controls.Add(this.tagSetupControl);
			this.panelScreen.Location = new System.Drawing.Point(208, 40);
			this.panelScreen.Name = "panelScreen";
			this.panelScreen.Size = new System.Drawing.Size(584, 400);
			this.firmwareControl.Visible = false;
			this.testControl.Visible = false;
			this.tagSetupControl.Visible = false;
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblStatus.ForeColor = System.Drawing.Color.White;
			this.lblStatus.Location = new System.Drawing.Point(8, 448);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(784, 24);
			// 
			// MainForm
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
			this.ClientSize = new System.Drawing.Size(800, 480);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnFirmware);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.btnTagSetup);
			this.Controls.Add(this.panelDevices);
			this.Controls.Add(this.panelScreen);
			this.Controls.Add(this.lblStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IDBlue Manager";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.panelDevices.ResumeLayout(false);
			this.panelScreen.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// The firmware screen is the first one shown. The splash closes only once the window
			// has loaded.
			ShowScreen(firmwareControl);
			SplashForm.closeAsyncSplash();
		}

		/// <summary>
		/// Each screen is cleaned up, then the registry, which disposes the driver.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			firmwareControl.Cleanup();
			testControl.Cleanup();
			tagSetupControl.Cleanup();
			m_registry.Cleanup();
		}

		/// <summary>
		/// The screen is made visible before OnEnter, so that it has loaded its driver.
		/// </summary>
		private void ShowScreen(Control screen)
		{
			// The old screen is left before any visibility changes. Showing the same screen again
			// exits it and enters it again.
			if (m_current != null)
				m_current.OnExit();
			// Every control in panelScreen is hidden except the given screen.
			foreach (Control c in panelScreen.Controls)
				c.Visible = c == screen;
			// The screen must implement IControl, or this cast throws.
			m_current = (IControl)screen;
			m_current.OnEnter();
		}

		private void screenButton_Click(object sender, System.EventArgs e)
		{
			ShowScreen((Control)((Button)sender).Tag);
		}

		#region My Devices
		private void LoadDevices()
		{
			// With no file, the empty list from the field initializer is kept.
			if (File.Exists(DeviceListPath))
			{
				try
				{
					// XmlSerializer reports unreadable XML as InvalidOperationException. The empty
					// list then stays in use.
					using (FileStream fs = new FileStream(DeviceListPath, FileMode.Open, FileAccess.Read))
						m_devices = (IDBlueDeviceList)new XmlSerializer(typeof(IDBlueDeviceList)).Deserialize(fs);
				}
				catch (InvalidOperationException)
				{
					new MessageForm(this, "Could not read the device list " + DeviceListPath + ".").ShowDialog();
				}
			}
			// Subscribed only after loading, because a successful read replaces m_devices with a
			// new object.
			m_devices.OnItemsChanged += new EventHandler(m_devices_OnItemsChanged);
			ShowDevices();
		}

		/// <summary>
		/// The list is filled anew, with nothing selected.
		/// </summary>
		private void ShowDevices()
		{
			lvDevices.Items.Clear();
			// The list is rebuilt with nothing selected, so the registry's device is cleared to
			// match.
			m_registry.SelectedDevice = null;
			if (m_devices.ListViewItems != null)
				lvDevices.Items.AddRange(m_devices.ListViewItems);
		}

		private void m_devices_OnItemsChanged(object sender, EventArgs e)
		{
			// FileMode.Create replaces the whole file, so every change writes the full list before
			// the view is rebuilt.
			using (FileStream fs = new FileStream(DeviceListPath, FileMode.Create))
				new XmlSerializer(typeof(IDBlueDeviceList)).Serialize(fs, m_devices);
			ShowDevices();
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			// The button stays disabled until m_driver_OnSearchComplete restores it, or at once if
			// the search cannot start.
			btnSearch.Enabled = false;
			btnSearch.Text = "Searching...";
			if (!m_registry.IDBlueDriver.StartDeviceSearch())
			{
				btnSearch.Text = "Search";
				btnSearch.Enabled = true;
				new MessageForm(this, "The search for devices could not start.").ShowDialog();
			}
		}

		/// <summary>
		/// The driver may report the end of the search on its own thread.
		/// </summary>
		private void m_driver_OnSearchComplete()
		{
			// A call from another thread is re-posted to the UI thread and returns at once. The
			// posted call then runs the rest here.
			if (InvokeRequired)
			{
				BeginInvoke(new SearchComplete(m_driver_OnSearchComplete));
				return;
			}
			foreach (Device device in m_registry.IDBlueDriver.GetDevices())
			{
				IDBlueDeviceListDevice item = new IDBlueDeviceListDevice();
				item.Name = device.Name;
				item.BDAddr = device.AddressStr;
				m_devices.AddDevice(item);
			}
			btnSearch.Text = "Search";
			btnSearch.Enabled = true;
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if (lvDevices.SelectedItems.Count == 0)
				return;
			IDBlueDeviceListDevice item = new IDBlueDeviceListDevice();
			// Devices are removed by matching the address in the second column, and only BDAddr is
			// set on the item passed.
			item.BDAddr = lvDevices.SelectedItems[0].SubItems[1].Text;
			m_devices.RemoveDevice(item);
		}

		private void lvDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lvDevices.SelectedItems.Count == 0)
				m_registry.SelectedDevice = null;
			else
				m_registry.SelectedDevice = new Device(lvDevices.SelectedItems[0].Text, lvDevices.SelectedItems[0].SubItems[1].Text);
		}
		#endregion

		#region Connection
		private void btnConnect_Click(object sender, System.EventArgs e)
		{
			ConnectClicked();
		}

		/// <summary>
		/// The Connect button's action in its current state; the progress form's Close calls it
		/// while a connection is being made, to cancel it.
		/// </summary>
		public void ConnectClicked()
		{
			// Any state other than "cancel" or "disconnect" runs the default branch and connects.
			switch (m_connectState)
			{
				case "cancel":
					// The steps run in this order: auto-connect is turned off, the driver
					// disconnects, the progress form is hidden and the status is set. The button
					// returns to Connect directly, not through ConnectedChanged.
					m_registry.IDBlueDriver.AutoConnect(false);
					m_registry.IDBlueDriver.Disconnect();
					MasterProgressForm.Instance.Hide(false);
					m_registry.StatusMessage = "Disconnected";
					SetConnectButtonState("connect");
					break;
				case "disconnect":
					// As after a firmware update: the reader is powered down, then disconnected.
					if (m_registry.PowerDown)
						m_registry.IDBlueDriver.PowerDown();
					m_registry.Disconnect();
					break;
				default:
					// The button's next state arrives through m_registry_ConnectedChanged.
					m_registry.Connect();
					break;
			}
		}

		public void SetConnectButtonState(string state)
		{
			m_connectState = state;
			// Any state string other than "cancel" or "disconnect" shows "Connect".
			btnConnect.Text = state == "cancel" ? "Cancel" : state == "disconnect" ? "Disconnect" : "Connect";
		}

		private void chkAutoconnect_CheckedChanged(object sender, System.EventArgs e)
		{
			// The registry echoes the change through AutoconnectChanged. Setting Checked to the
			// value it already has raises no CheckedChanged, so the echo does not loop.
			m_registry.Autoconnect = chkAutoconnect.Checked;
		}

		private void chkPowerDown_CheckedChanged(object sender, System.EventArgs e)
		{
			m_registry.PowerDown = chkPowerDown.Checked;
		}
		#endregion

		#region Registry events
		/// <summary>
		/// Registry's events can come from worker threads (a firmware update runs on its own);
		/// such a call is handed to the UI thread and false is returned.
		/// </summary>
		private bool OnUiThread(EventHandler handler, object sender, EventArgs e)
		{
			// Returns true on the UI thread so that the caller goes on. Otherwise the same handler
			// is queued with the same arguments and the caller does nothing this time.
			if (!InvokeRequired)
				return true;
			BeginInvoke(handler, new object[] { sender, e });
			return false;
		}

		private void m_registry_StatusMessageChanged(object sender, EventArgs e)
		{
			if (OnUiThread(new EventHandler(m_registry_StatusMessageChanged), sender, e))
				lblStatus.Text = m_registry.StatusMessage;
		}

		private void m_registry_EnableControlsChanged(object sender, EventArgs e)
		{
			if (OnUiThread(new EventHandler(m_registry_EnableControlsChanged), sender, e))
			{
				bool enable = m_registry.EnableControls;
				// Disabling the panel also disables every device control inside it.
				panelDevices.Enabled = enable;
				btnFirmware.Enabled = btnTest.Enabled = btnTagSetup.Enabled = enable;
			}
		}

		/// <summary>
		/// On connecting, the progress form goes and the screen shown is entered again, so that it
		/// starts listening for the reader's button.
		/// </summary>
		private void m_registry_ConnectedChanged(object sender, EventArgs e)
		{
			if (OnUiThread(new EventHandler(m_registry_ConnectedChanged), sender, e))
			{
				SetConnectButtonState(m_registry.Connected ? "disconnect" : "connect");
				if (m_registry.Connected)
				{
					// The progress form is hidden only on connecting. On disconnecting, only the
					// button changes.
					MasterProgressForm.Instance.Hide(false);
					if (m_current != null)
						m_current.OnEnter();
				}
			}
		}

		private void m_registry_AutoconnectChanged(object sender, EventArgs e)
		{
			if (OnUiThread(new EventHandler(m_registry_AutoconnectChanged), sender, e))
				chkAutoconnect.Checked = m_registry.Autoconnect;
		}

		private void m_registry_PowerDownChanged(object sender, EventArgs e)
		{
			if (OnUiThread(new EventHandler(m_registry_PowerDownChanged), sender, e))
				chkPowerDown.Checked = m_registry.PowerDown;
		}
		#endregion
	}
}
