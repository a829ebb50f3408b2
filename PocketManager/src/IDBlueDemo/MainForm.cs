/*
 * Runs a Windows CE form that finds IDBlue Bluetooth devices and connects to one. Once connected
 * it reads and writes the device's name, PIN, clock and configuration, reads and clears its stored
 * tags, and uploads firmware files to it. A single IDBlueNET object carries every device call. Its
 * activation, deactivation, search-complete and connect-failed events set ActivationState and turn
 * the device-dependent buttons on or off. A search starts, the timer drives a busy bar, and
 * OnSearchComplete fills devList; the list box keeps devList's order, so a selected index
 * addresses a device. Firmware goes through the shared Bootloader: a file loaded into its Data.ibf
 * is checked against the device status, then written on a worker thread whose events report
 * progress and outcome back to the form.
 */
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Jalsavex.IDBlue;
using IDBlue.Manager.Data;
using IDBlue.Manager.Util;



namespace IDBlueDemo
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDeviceList;
		private System.Windows.Forms.Button btnToggleSearch;
		/// <summary>
		/// True between a successful StartDeviceSearch and either a user stop or OnSearchComplete;
		/// it decides whether the search button starts or stops a search.
		/// </summary>
		private bool isSearching = false;
		private Jalsavex.IDBlue.IDBlueNET idblue;
		/// <summary>
		/// Devices found by the last completed search, in the same order as the entries of
		/// lstDeviceBox, so lstDeviceBox.SelectedIndex indexes straight into this array.
		/// </summary>
		private Jalsavex.IDBlue.Device[] devList;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Button btnConnectDevice;
		private System.Windows.Forms.ProgressBar prgBar;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnUploadFirmware;
		private System.Windows.Forms.Button btnSelectFirmware;



		/// <summary>
		/// Shares idblue with the form; its Data object holds the loaded firmware file, the cancel
		/// flag, progress and activity text that the handlers below read and write.
		/// </summary>
		private IDBlue.Manager.Util.Bootloader m_BootLoader;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.TabPage tbConnect;
		private System.Windows.Forms.TabPage tbSettings;
		private System.Windows.Forms.TabPage tbFirmware;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtPin;
		private System.Windows.Forms.Label lblPin;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TabPage tbConfig;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbDisOpMode;
		private System.Windows.Forms.Label lblDisconnectedMode;
		private System.Windows.Forms.ComboBox cbConOpMode;
		private System.Windows.Forms.Label lblConnectedMode;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtOpTimeout;
		private System.Windows.Forms.TextBox txtDevTimeout;
		private System.Windows.Forms.Label lblOpTimeout;
		private System.Windows.Forms.Label lblDevTimeout;
		private System.Windows.Forms.Label lblProtocol;
		private System.Windows.Forms.ComboBox cbProtocol;
		private System.Windows.Forms.CheckBox chkBuzzer;
		private System.Windows.Forms.Button btnConfigDefaults;
		private System.Windows.Forms.Button btnSettingsApply;
		private System.Windows.Forms.Button btnSetingsRefresh;
		private System.Windows.Forms.Button btnSettingsDefaults;
		private System.Windows.Forms.Button btnConfigApply;
		private System.Windows.Forms.Button btnConfigRefresh;
		private System.Windows.Forms.ListBox lstDeviceBox;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnGetEntryCount;
		private System.Windows.Forms.Button btnGetEntries;
		private System.Windows.Forms.Button btnClearEntries;
		private System.Windows.Forms.TextBox txtEntryCount;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader colTagId;
		private System.Windows.Forms.ColumnHeader colTimestamp;
		private System.Windows.Forms.ColumnHeader colData;
		private System.Windows.Forms.ListView entryView;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.TabPage tbTagStore;
		private System.Windows.Forms.Label lblFirmwareRevision;
		private System.Windows.Forms.Label lblHardwareRevision;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtHardwareRevision;
		private System.Windows.Forms.TextBox txtFirmwareRevision;

		/// <summary>
		/// Whether the form treats the device as connected; only the activation and deactivation
		/// handlers change it, and btnConnectDevice_Click uses it to choose between connecting and
		/// disconnecting.
		/// </summary>
		private enum ActivationStateEnum {Connected = 0,Disconnected = 1};

		private ActivationStateEnum ActivationState
			= ActivationStateEnum.Disconnected;

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtBluetoothTimeout;
		private System.Windows.Forms.Label lblBTTimeout;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtDate;
		private System.Windows.Forms.Button btnUpdateToIDBlue;
		private System.Windows.Forms.Button btnSystemTime;
		private System.Windows.Forms.Button btnGetIDBlueTime;

		

		/// <summary>
		/// Laid out sequentially so its four ints line up, in order, with the native
		/// process-information record passed to the CoreDll CreateProcess import.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class ProcessInfo
		{
			public int Process;
			public int Thread;
			public int ProcessID;
			public int ThreadID;
		}

		/// <summary>
		/// Native CreateProcess from the Windows CE core library; it is only called through the
		/// three-argument wrapper further down, which fills in the unused pointer and flag
		/// arguments.
		/// </summary>
		[DllImport("CoreDll.DLL")]
		private static extern int CreateProcess(string imageName, 
			string cmdLine, IntPtr lpProcessAttributes, 
			IntPtr lpThreadAttributes,int boolInheritHandles, 
			int dwCreationFlags,IntPtr lpEnvironment, 
			IntPtr lpszCurrentDir,byte[] si, ProcessInfo pi);





		public MainForm()
		{

			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// idblue must exist before the Bootloader is built, because the Bootloader is handed
			// this same instance to talk to the device.
			idblue = new Jalsavex.IDBlue.IDBlueNET(Jalsavex.IDBlue.IDBlueConnectionMethod.Bluetooth );

			m_BootLoader = new Bootloader(this, idblue);


			// These four subscriptions are the only way the form learns that a connection came up,
			// went down, failed, or that a search finished.
			idblue.OnDeviceActivated += new Jalsavex.IDBlue.DeviceActivated(idblue_OnDeviceActivated);
			idblue.OnDeviceDeactivated += new	Jalsavex.IDBlue.DeviceDeactivated(idblue_OnDeviceDeactivated);
			idblue.OnSearchComplete += new	Jalsavex.IDBlue.SearchComplete(idblue_OnSearchComplete);
			idblue.OnConnectFailed += new Jalsavex.IDBlue.DeviceEvent(idblue_OnConnectFailed);

			// Progress and activity text come from the Bootloader's Data object, while success,
			// failure and cancel come from the Bootloader itself; the form hooks both so the
			// upload buttons get turned back on.
			m_BootLoader.Data.ProgressChanged += new System.EventHandler(Data_ProgressChanged);
			m_BootLoader.BootloadFailed += new System.EventHandler(m_BootLoader_BootloadFailed);
			m_BootLoader.Data.ActivityTextChanged += new System.EventHandler(Data_ActivityTextChanged);
			m_BootLoader.BootloadSuccess += new System.EventHandler(m_BootLoader_BootloadSuccess);
			m_BootLoader.BootloadCanceled += new System.EventHandler(m_BootLoader_BootloadCanceled);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			Application.Run(new MainForm());
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.lblDeviceList = new System.Windows.Forms.Label();
			this.btnToggleSearch = new System.Windows.Forms.Button();
			this.btnConnectDevice = new System.Windows.Forms.Button();
			this.timer = new System.Windows.Forms.Timer();
			this.prgBar = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnUploadFirmware = new System.Windows.Forms.Button();
			this.btnSelectFirmware = new System.Windows.Forms.Button();
			this.txtFirmwareRevision = new System.Windows.Forms.TextBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabs = new System.Windows.Forms.TabControl();
			this.tbConnect = new System.Windows.Forms.TabPage();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lstDeviceBox = new System.Windows.Forms.ListBox();
			this.tbTagStore = new System.Windows.Forms.TabPage();
			this.entryView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.colTagId = new System.Windows.Forms.ColumnHeader();
			this.colTimestamp = new System.Windows.Forms.ColumnHeader();
			this.colData = new System.Windows.Forms.ColumnHeader();
			this.txtEntryCount = new System.Windows.Forms.TextBox();
			this.btnClearEntries = new System.Windows.Forms.Button();
			this.btnGetEntries = new System.Windows.Forms.Button();
			this.btnGetEntryCount = new System.Windows.Forms.Button();
			this.tbSettings = new System.Windows.Forms.TabPage();
			this.btnGetIDBlueTime = new System.Windows.Forms.Button();
			this.btnSystemTime = new System.Windows.Forms.Button();
			this.txtDate = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnUpdateToIDBlue = new System.Windows.Forms.Button();
			this.btnSettingsDefaults = new System.Windows.Forms.Button();
			this.btnSettingsApply = new System.Windows.Forms.Button();
			this.btnSetingsRefresh = new System.Windows.Forms.Button();
			this.txtPin = new System.Windows.Forms.TextBox();
			this.lblPin = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.tbConfig = new System.Windows.Forms.TabPage();
			this.label2 = new System.Windows.Forms.Label();
			this.txtBluetoothTimeout = new System.Windows.Forms.TextBox();
			this.lblBTTimeout = new System.Windows.Forms.Label();
			this.cbProtocol = new System.Windows.Forms.ComboBox();
			this.lblProtocol = new System.Windows.Forms.Label();
			this.chkBuzzer = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbDisOpMode = new System.Windows.Forms.ComboBox();
			this.lblDisconnectedMode = new System.Windows.Forms.Label();
			this.cbConOpMode = new System.Windows.Forms.ComboBox();
			this.lblConnectedMode = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.txtOpTimeout = new System.Windows.Forms.TextBox();
			this.txtDevTimeout = new System.Windows.Forms.TextBox();
			this.lblOpTimeout = new System.Windows.Forms.Label();
			this.lblDevTimeout = new System.Windows.Forms.Label();
			this.btnConfigDefaults = new System.Windows.Forms.Button();
			this.btnConfigApply = new System.Windows.Forms.Button();
			this.btnConfigRefresh = new System.Windows.Forms.Button();
			this.tbFirmware = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.lblHardwareRevision = new System.Windows.Forms.Label();
			this.txtHardwareRevision = new System.Windows.Forms.TextBox();
			this.lblFirmwareRevision = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			// 
			// lblDeviceList
			// 
			this.lblDeviceList.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDeviceList.Location = new System.Drawing.Point(8, 8);
			this.lblDeviceList.Size = new System.Drawing.Size(80, 20);
			this.lblDeviceList.Text = "Device List:";
			// 
			// btnToggleSearch
			// 
			this.btnToggleSearch.Location = new System.Drawing.Point(144, 128);
			this.btnToggleSearch.Size = new System.Drawing.Size(80, 32);
			this.btnToggleSearch.Text = "Search";
			this.btnToggleSearch.Click += new System.EventHandler(this.btnToggleSearch_Click);
			// 
			// btnConnectDevice
			// 
			this.btnConnectDevice.Enabled = false;
			this.btnConnectDevice.Location = new System.Drawing.Point(144, 168);
			this.btnConnectDevice.Size = new System.Drawing.Size(80, 32);
			this.btnConnectDevice.Text = "Connect";
			this.btnConnectDevice.Click += new System.EventHandler(this.btnConnectDevice_Click);
			// 
			// timer
			// 
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// prgBar
			// 
			this.prgBar.Location = new System.Drawing.Point(8, 176);
			this.prgBar.Size = new System.Drawing.Size(216, 20);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(0, 248);
			this.lblStatus.Size = new System.Drawing.Size(248, 16);
			// 
			// btnUploadFirmware
			// 
			this.btnUploadFirmware.Enabled = false;
			this.btnUploadFirmware.Location = new System.Drawing.Point(80, 136);
			this.btnUploadFirmware.Size = new System.Drawing.Size(88, 25);
			this.btnUploadFirmware.Text = "Upload";
			this.btnUploadFirmware.Click += new System.EventHandler(this.btnUploadFirmware_Click);
			// 
			// btnSelectFirmware
			// 
			this.btnSelectFirmware.Location = new System.Drawing.Point(160, 16);
			this.btnSelectFirmware.Size = new System.Drawing.Size(56, 32);
			this.btnSelectFirmware.Text = "Load";
			this.btnSelectFirmware.Click += new System.EventHandler(this.btnSelectFirmware_Click);
			// 
			// txtFirmwareRevision
			// 
			this.txtFirmwareRevision.Location = new System.Drawing.Point(88, 64);
			this.txtFirmwareRevision.ReadOnly = true;
			this.txtFirmwareRevision.Size = new System.Drawing.Size(128, 22);
			this.txtFirmwareRevision.Text = "";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "IBF Files | *.ibf";
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.tbConnect);
			this.tabs.Controls.Add(this.tbTagStore);
			this.tabs.Controls.Add(this.tbSettings);
			this.tabs.Controls.Add(this.tbConfig);
			this.tabs.Controls.Add(this.tbFirmware);
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(244, 240);
			this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
			// 
			// tbConnect
			// 
			this.tbConnect.Controls.Add(this.pictureBox1);
			this.tbConnect.Controls.Add(this.lstDeviceBox);
			this.tbConnect.Controls.Add(this.btnToggleSearch);
			this.tbConnect.Controls.Add(this.lblDeviceList);
			this.tbConnect.Controls.Add(this.btnConnectDevice);
			this.tbConnect.Location = new System.Drawing.Point(4, 4);
			this.tbConnect.Size = new System.Drawing.Size(236, 214);
			this.tbConnect.Text = "Connect";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 128);
			this.pictureBox1.Size = new System.Drawing.Size(120, 80);
			// 
			// lstDeviceBox
			// 
			this.lstDeviceBox.Location = new System.Drawing.Point(8, 32);
			this.lstDeviceBox.Size = new System.Drawing.Size(216, 86);
			// 
			// tbTagStore
			// 
			this.tbTagStore.Controls.Add(this.entryView);
			this.tbTagStore.Controls.Add(this.txtEntryCount);
			this.tbTagStore.Controls.Add(this.btnClearEntries);
			this.tbTagStore.Controls.Add(this.btnGetEntries);
			this.tbTagStore.Controls.Add(this.btnGetEntryCount);
			this.tbTagStore.Location = new System.Drawing.Point(4, 4);
			this.tbTagStore.Size = new System.Drawing.Size(236, 214);
			this.tbTagStore.Text = "TagStore";
			// 
			// entryView
			// 
			this.entryView.Columns.Add(this.columnHeader1);
			this.entryView.Columns.Add(this.colTagId);
			this.entryView.Columns.Add(this.colTimestamp);
			this.entryView.Columns.Add(this.colData);
			this.entryView.Location = new System.Drawing.Point(8, 16);
			this.entryView.Size = new System.Drawing.Size(224, 128);
			this.entryView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "ColumnHeader";
			this.columnHeader1.Width = 0;
			// 
			// colTagId
			// 
			this.colTagId.Text = "TagId";
			this.colTagId.Width = 81;
			// 
			// colTimestamp
			// 
			this.colTimestamp.Text = "Timestamp";
			this.colTimestamp.Width = 88;
			// 
			// colData
			// 
			this.colData.Text = "Data";
			this.colData.Width = 44;
			// 
			// txtEntryCount
			// 
			this.txtEntryCount.Location = new System.Drawing.Point(80, 184);
			this.txtEntryCount.ReadOnly = true;
			this.txtEntryCount.Size = new System.Drawing.Size(48, 22);
			this.txtEntryCount.Text = "";
			// 
			// btnClearEntries
			// 
			this.btnClearEntries.Enabled = false;
			this.btnClearEntries.Location = new System.Drawing.Point(136, 184);
			this.btnClearEntries.Size = new System.Drawing.Size(96, 22);
			this.btnClearEntries.Text = "Clear Tag List";
			this.btnClearEntries.Click += new System.EventHandler(this.btnClearEntries_Click);
			// 
			// btnGetEntries
			// 
			this.btnGetEntries.Enabled = false;
			this.btnGetEntries.Location = new System.Drawing.Point(56, 152);
			this.btnGetEntries.Size = new System.Drawing.Size(128, 24);
			this.btnGetEntries.Text = "Get All Tags";
			this.btnGetEntries.Click += new System.EventHandler(this.btnGetEntries_Click);
			// 
			// btnGetEntryCount
			// 
			this.btnGetEntryCount.Enabled = false;
			this.btnGetEntryCount.Location = new System.Drawing.Point(8, 184);
			this.btnGetEntryCount.Size = new System.Drawing.Size(72, 22);
			this.btnGetEntryCount.Text = "Get Count";
			this.btnGetEntryCount.Click += new System.EventHandler(this.btnGetEntryCount_Click);
			// 
			// tbSettings
			// 
			this.tbSettings.Controls.Add(this.btnGetIDBlueTime);
			this.tbSettings.Controls.Add(this.btnSystemTime);
			this.tbSettings.Controls.Add(this.txtDate);
			this.tbSettings.Controls.Add(this.label3);
			this.tbSettings.Controls.Add(this.btnUpdateToIDBlue);
			this.tbSettings.Controls.Add(this.btnSettingsDefaults);
			this.tbSettings.Controls.Add(this.btnSettingsApply);
			this.tbSettings.Controls.Add(this.btnSetingsRefresh);
			this.tbSettings.Controls.Add(this.txtPin);
			this.tbSettings.Controls.Add(this.lblPin);
			this.tbSettings.Controls.Add(this.lblName);
			this.tbSettings.Controls.Add(this.txtName);
			this.tbSettings.Location = new System.Drawing.Point(4, 4);
			this.tbSettings.Size = new System.Drawing.Size(236, 214);
			this.tbSettings.Text = "Settings";
			this.tbSettings.EnabledChanged += new System.EventHandler(this.tbSettings_EnabledChanged);
			// 
			// btnGetIDBlueTime
			// 
			this.btnGetIDBlueTime.Location = new System.Drawing.Point(112, 56);
			this.btnGetIDBlueTime.Size = new System.Drawing.Size(112, 22);
			this.btnGetIDBlueTime.Text = "Get IDBlue Time";
			this.btnGetIDBlueTime.Click += new System.EventHandler(this.btnGetIDBlueTime_Click);
			// 
			// btnSystemTime
			// 
			this.btnSystemTime.Location = new System.Drawing.Point(8, 56);
			this.btnSystemTime.Size = new System.Drawing.Size(88, 22);
			this.btnSystemTime.Text = "System Time";
			this.btnSystemTime.Click += new System.EventHandler(this.btnSystemTime_Click);
			// 
			// txtDate
			// 
			this.txtDate.Location = new System.Drawing.Point(96, 16);
			this.txtDate.ReadOnly = true;
			this.txtDate.Size = new System.Drawing.Size(128, 22);
			this.txtDate.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 16);
			this.label3.Size = new System.Drawing.Size(88, 32);
			this.label3.Text = "Device Date and Time:";
			// 
			// btnUpdateToIDBlue
			// 
			this.btnUpdateToIDBlue.Location = new System.Drawing.Point(112, 80);
			this.btnUpdateToIDBlue.Size = new System.Drawing.Size(112, 22);
			this.btnUpdateToIDBlue.Text = "Set IDBlue Time";
			this.btnUpdateToIDBlue.Click += new System.EventHandler(this.btnUpdateToIDBlue_Click);
			// 
			// btnSettingsDefaults
			// 
			this.btnSettingsDefaults.Location = new System.Drawing.Point(16, 184);
			this.btnSettingsDefaults.Size = new System.Drawing.Size(64, 24);
			this.btnSettingsDefaults.Text = "Defaults";
			this.btnSettingsDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
			// 
			// btnSettingsApply
			// 
			this.btnSettingsApply.Enabled = false;
			this.btnSettingsApply.Location = new System.Drawing.Point(160, 184);
			this.btnSettingsApply.Size = new System.Drawing.Size(64, 24);
			this.btnSettingsApply.Text = "Apply";
			this.btnSettingsApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnSetingsRefresh
			// 
			this.btnSetingsRefresh.Enabled = false;
			this.btnSetingsRefresh.Location = new System.Drawing.Point(88, 184);
			this.btnSetingsRefresh.Size = new System.Drawing.Size(64, 24);
			this.btnSetingsRefresh.Text = "Refresh";
			this.btnSetingsRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// txtPin
			// 
			this.txtPin.Location = new System.Drawing.Point(56, 152);
			this.txtPin.Size = new System.Drawing.Size(96, 22);
			this.txtPin.Text = "";
			this.txtPin.GotFocus += new System.EventHandler(this.txtPin_GotFocus);
			// 
			// lblPin
			// 
			this.lblPin.Location = new System.Drawing.Point(8, 152);
			this.lblPin.Size = new System.Drawing.Size(32, 20);
			this.lblPin.Text = "Pin:";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 120);
			this.lblName.Size = new System.Drawing.Size(48, 20);
			this.lblName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(56, 120);
			this.txtName.Size = new System.Drawing.Size(160, 22);
			this.txtName.Text = "";
			this.txtName.GotFocus += new System.EventHandler(this.txtName_GotFocus);
			// 
			// tbConfig
			// 
			this.tbConfig.Controls.Add(this.label2);
			this.tbConfig.Controls.Add(this.txtBluetoothTimeout);
			this.tbConfig.Controls.Add(this.lblBTTimeout);
			this.tbConfig.Controls.Add(this.cbProtocol);
			this.tbConfig.Controls.Add(this.lblProtocol);
			this.tbConfig.Controls.Add(this.chkBuzzer);
			this.tbConfig.Controls.Add(this.label1);
			this.tbConfig.Controls.Add(this.cbDisOpMode);
			this.tbConfig.Controls.Add(this.lblDisconnectedMode);
			this.tbConfig.Controls.Add(this.cbConOpMode);
			this.tbConfig.Controls.Add(this.lblConnectedMode);
			this.tbConfig.Controls.Add(this.label8);
			this.tbConfig.Controls.Add(this.label7);
			this.tbConfig.Controls.Add(this.txtOpTimeout);
			this.tbConfig.Controls.Add(this.txtDevTimeout);
			this.tbConfig.Controls.Add(this.lblOpTimeout);
			this.tbConfig.Controls.Add(this.lblDevTimeout);
			this.tbConfig.Controls.Add(this.btnConfigDefaults);
			this.tbConfig.Controls.Add(this.btnConfigApply);
			this.tbConfig.Controls.Add(this.btnConfigRefresh);
			this.tbConfig.Location = new System.Drawing.Point(4, 4);
			this.tbConfig.Size = new System.Drawing.Size(236, 214);
			this.tbConfig.Text = "Config";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(170, 56);
			this.label2.Size = new System.Drawing.Size(56, 20);
			this.label2.Text = "minutes";
			// 
			// txtBluetoothTimeout
			// 
			this.txtBluetoothTimeout.Location = new System.Drawing.Point(128, 56);
			this.txtBluetoothTimeout.Size = new System.Drawing.Size(40, 22);
			this.txtBluetoothTimeout.Text = "";
			// 
			// lblBTTimeout
			// 
			this.lblBTTimeout.Location = new System.Drawing.Point(8, 56);
			this.lblBTTimeout.Size = new System.Drawing.Size(120, 16);
			this.lblBTTimeout.Text = "Bluetooth Timeout:";
			// 
			// cbProtocol
			// 
			this.cbProtocol.Items.Add("ISO15693");
			this.cbProtocol.Items.Add("TAGIT");
			this.cbProtocol.Location = new System.Drawing.Point(136, 136);
			this.cbProtocol.Size = new System.Drawing.Size(96, 22);
			// 
			// lblProtocol
			// 
			this.lblProtocol.Location = new System.Drawing.Point(8, 136);
			this.lblProtocol.Size = new System.Drawing.Size(88, 16);
			this.lblProtocol.Text = "RFID Protocol:";
			// 
			// chkBuzzer
			// 
			this.chkBuzzer.Location = new System.Drawing.Point(56, 160);
			this.chkBuzzer.Size = new System.Drawing.Size(16, 20);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 160);
			this.label1.Size = new System.Drawing.Size(48, 20);
			this.label1.Text = "Buzzer:";
			// 
			// cbDisOpMode
			// 
			this.cbDisOpMode.Items.Add("Tag Verify");
			this.cbDisOpMode.Items.Add("Tag Store");
			this.cbDisOpMode.Location = new System.Drawing.Point(136, 112);
			this.cbDisOpMode.Size = new System.Drawing.Size(96, 22);
			// 
			// lblDisconnectedMode
			// 
			this.lblDisconnectedMode.Location = new System.Drawing.Point(8, 112);
			this.lblDisconnectedMode.Size = new System.Drawing.Size(118, 16);
			this.lblDisconnectedMode.Text = "Disconnected Mode:";
			// 
			// cbConOpMode
			// 
			this.cbConOpMode.Items.Add("Normal");
			this.cbConOpMode.Items.Add("Reactive");
			this.cbConOpMode.Items.Add("Read Block 0");
			this.cbConOpMode.Location = new System.Drawing.Point(136, 88);
			this.cbConOpMode.Size = new System.Drawing.Size(96, 22);
			// 
			// lblConnectedMode
			// 
			this.lblConnectedMode.Location = new System.Drawing.Point(8, 88);
			this.lblConnectedMode.Size = new System.Drawing.Size(110, 16);
			this.lblConnectedMode.Text = "Connected Mode:";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(170, 32);
			this.label8.Size = new System.Drawing.Size(48, 20);
			this.label8.Text = "seconds";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(170, 8);
			this.label7.Size = new System.Drawing.Size(48, 20);
			this.label7.Text = "minutes";
			// 
			// txtOpTimeout
			// 
			this.txtOpTimeout.Location = new System.Drawing.Point(128, 32);
			this.txtOpTimeout.Size = new System.Drawing.Size(40, 22);
			this.txtOpTimeout.Text = "";
			this.txtOpTimeout.GotFocus += new System.EventHandler(this.txtOpTimeout_GotFocus);
			// 
			// txtDevTimeout
			// 
			this.txtDevTimeout.Location = new System.Drawing.Point(128, 8);
			this.txtDevTimeout.Size = new System.Drawing.Size(40, 22);
			this.txtDevTimeout.Text = "";
			this.txtDevTimeout.GotFocus += new System.EventHandler(this.txtDevTimeout_GotFocus);
			// 
			// lblOpTimeout
			// 
			this.lblOpTimeout.Location = new System.Drawing.Point(8, 32);
			this.lblOpTimeout.Size = new System.Drawing.Size(120, 16);
			this.lblOpTimeout.Text = "RFID Timeout:";
			// 
			// lblDevTimeout
			// 
			this.lblDevTimeout.Location = new System.Drawing.Point(8, 8);
			this.lblDevTimeout.Size = new System.Drawing.Size(96, 24);
			this.lblDevTimeout.Text = "Device Timeout:";
			// 
			// btnConfigDefaults
			// 
			this.btnConfigDefaults.Location = new System.Drawing.Point(18, 184);
			this.btnConfigDefaults.Size = new System.Drawing.Size(64, 24);
			this.btnConfigDefaults.Text = "Defaults";
			this.btnConfigDefaults.Click += new System.EventHandler(this.btnConfigDefaults_Click);
			// 
			// btnConfigApply
			// 
			this.btnConfigApply.Enabled = false;
			this.btnConfigApply.Location = new System.Drawing.Point(162, 184);
			this.btnConfigApply.Size = new System.Drawing.Size(64, 24);
			this.btnConfigApply.Text = "Apply";
			this.btnConfigApply.Click += new System.EventHandler(this.btnConfigApply_Click);
			// 
			// btnConfigRefresh
			// 
			this.btnConfigRefresh.Enabled = false;
			this.btnConfigRefresh.Location = new System.Drawing.Point(90, 184);
			this.btnConfigRefresh.Size = new System.Drawing.Size(64, 24);
			this.btnConfigRefresh.Text = "Refresh";
			this.btnConfigRefresh.Click += new System.EventHandler(this.btnConfigRefresh_Click);
			// 
			// tbFirmware
			// 
			this.tbFirmware.Controls.Add(this.label4);
			this.tbFirmware.Controls.Add(this.lblHardwareRevision);
			this.tbFirmware.Controls.Add(this.txtHardwareRevision);
			this.tbFirmware.Controls.Add(this.lblFirmwareRevision);
			this.tbFirmware.Controls.Add(this.prgBar);
			this.tbFirmware.Controls.Add(this.btnSelectFirmware);
			this.tbFirmware.Controls.Add(this.txtFirmwareRevision);
			this.tbFirmware.Controls.Add(this.btnUploadFirmware);
			this.tbFirmware.Location = new System.Drawing.Point(4, 4);
			this.tbFirmware.Size = new System.Drawing.Size(236, 214);
			this.tbFirmware.Text = "Firmware";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 16);
			this.label4.Size = new System.Drawing.Size(144, 40);
			this.label4.Text = "Load a firmware file and upload it to IDBlue";
			// 
			// lblHardwareRevision
			// 
			this.lblHardwareRevision.Location = new System.Drawing.Point(16, 96);
			this.lblHardwareRevision.Size = new System.Drawing.Size(64, 32);
			this.lblHardwareRevision.Text = "Hardware Revision:";
			// 
			// txtHardwareRevision
			// 
			this.txtHardwareRevision.Location = new System.Drawing.Point(88, 96);
			this.txtHardwareRevision.ReadOnly = true;
			this.txtHardwareRevision.Size = new System.Drawing.Size(128, 22);
			this.txtHardwareRevision.Text = "";
			// 
			// lblFirmwareRevision
			// 
			this.lblFirmwareRevision.Location = new System.Drawing.Point(16, 64);
			this.lblFirmwareRevision.Size = new System.Drawing.Size(64, 32);
			this.lblFirmwareRevision.Text = "Firmware Revision:";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.mnuAbout);
			// 
			// mnuAbout
			// 
			this.mnuAbout.Text = "About";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// MainForm
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
			this.ClientSize = new System.Drawing.Size(244, 264);
			this.Controls.Add(this.tabs);
			this.Controls.Add(this.lblStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.MinimizeBox = false;
			this.Text = "IDBlue Manager";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DeviceSelectorForm_Closing);
			this.Load += new System.EventHandler(this.DeviceSelectorForm_Load);

		}
		#endregion


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Canceling firmware update ...";
			m_BootLoader.Data.StopOperation = true;
		}



		/// <summary>
		/// Starts a firmware upload to the connected device. It needs a file already loaded into
		/// m_BootLoader.Data.ibf, which is the only way this button gets enabled. The actual write
		/// runs on a worker thread.
		/// </summary>
		private void btnUploadFirmware_Click(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Updating device firmware... ";
			// Clears any earlier stop request so the new bootloader run is not cancelled at its
			// start.
			m_BootLoader.Data.StopOperation = false;

			// Warn before upgrading if the hardware revision is different
			IDBlueStatus Status;

			try
			{
				// Both buttons stay off until a bootloader success, failure or cancel handler
				// turns them back on, or until one of the early returns below does.
				btnSelectFirmware.Enabled = false;
				btnUploadFirmware.Enabled = false;
				lblStatus.Text = "Loading firmware ...";

				// Lets the form repaint the status text before the blocking GetStatus call below.
				Application.DoEvents();
				
				lblStatus.Text = "Checking hardware revision...";
				
				ErrorCode ec = idblue.GetStatus(out Status);

				// The buttons disabled above are turned back on, as no bootloader event will fire.
				if(ec != ErrorCode.Success)
				{
					MessageBox.Show("Failed to read device version information");
					btnSelectFirmware.Enabled = true;
					btnUploadFirmware.Enabled = true;
					return;
				}


				if(Status.HardwareVersion != m_BootLoader.Data.ibf.HardwareVersion )
				{
					// Button2 makes No the default answer, so confirming without reading leaves
					// the device untouched.
					DialogResult dlg = MessageBox.Show("This firmware may be incompatible with this hardware version. Continue?", "Firmware warning", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );

					if(dlg == DialogResult.No)
					{
						btnSelectFirmware.Enabled = true;
						btnUploadFirmware.Enabled = true;
						return;
					}
				}

				// The file's major.minor.build is compared with the device's version.
				if(Status.FirmwareVersion > m_BootLoader.Data.ibf.Version)
				{
					DialogResult dlg = MessageBox.Show("The firmware on the device is newer. Revert to an earlier version?", "Firmware warning", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );

					if(dlg == DialogResult.No)
					{
						btnSelectFirmware.Enabled = true;
						btnUploadFirmware.Enabled = true;
						return;
					}
				}


				// The bootloader runs on its own thread so the UI thread stays free to show
				// progress; the buttons are re-enabled by the bootloader's events, not here.
				Thread thrd = new Thread(new ThreadStart(BootloaderGo));
				thrd.Start();
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
				btnSelectFirmware.Enabled = true;
				btnUploadFirmware.Enabled = true;
			}

		}

		/// <summary>
		/// Loads a firmware file chosen by the user into the shared Data.ibf, which both the upload
		/// checks and the bootloader thread read. If loading throws, the message is shown and the
		/// earlier file, button state and revision boxes stay as they were.
		/// </summary>
		private void btnSelectFirmware_Click(object sender, System.EventArgs e)
		{
			DialogResult dlg = openFileDialog.ShowDialog();

			if(dlg == DialogResult.OK)
			{
				try
				{
					m_BootLoader.Data.ibf = IBFLoader.FromFile(openFileDialog.FileName);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
					return;
				}
				// Upload becomes possible only after a file parsed successfully; the revision
				// boxes show the file's own versions, not the device's.
				btnUploadFirmware.Enabled = true;
				txtFirmwareRevision.Text = m_BootLoader.Data.ibf.Version.ToString();

				txtHardwareRevision.Text =
					m_BootLoader.Data.ibf.HardwareVersion.ToString();
			}
		}

		/// <summary>
		/// Puts the form into its disconnected starting state. The text boxes and combo boxes are
		/// filled with the local defaults, and every button that needs a device is switched off
		/// until idblue_OnDeviceActivated turns it on.
		/// </summary>
		private void DeviceSelectorForm_Load(object sender, System.EventArgs e)
		{
			btnUploadFirmware.Enabled = false;
			btnConnectDevice.Enabled = false;

			System.Drawing.Color backColor = System.Drawing.Color.FromArgb(115,130,171);

			tabs.BackColor = backColor;
			tbConfig.BackColor = backColor;
			tbConnect.BackColor = backColor;
			tbSettings.BackColor = backColor;
			tbFirmware.BackColor = backColor;
			tbTagStore.BackColor = backColor;
			
			SetDefaultSettings();
			SetDefaultConfiguration();

			btnUploadFirmware.Enabled = false;

			btnSettingsApply.Enabled = false;
			btnSetingsRefresh.Enabled = false;

			btnConfigApply.Enabled = false;
			btnConfigRefresh.Enabled = false;

			btnGetIDBlueTime.Enabled = false;
			btnUpdateToIDBlue.Enabled = false;

			btnGetEntries.Enabled = false;
			btnClearEntries.Enabled = false;
			btnGetEntryCount.Enabled = false;

			System.Reflection.Assembly asm;
			asm = System.Reflection.Assembly.GetExecutingAssembly();
			// The status bar starts out showing the running assembly's version until a device
			// action replaces it.
			lblStatus.Text = "Version: " + asm.GetName().Version.ToString();
		}

		private void DeviceSelectorForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Releases the device connection as the form closes; no device call is made after this
			// point.
			idblue.Dispose();
		}

		/// <summary>
		/// One button both starts and stops a search, chosen by isSearching. Starting clears the
		/// list box first so its entries can match the devList that OnSearchComplete will bring in.
		/// </summary>
		private void btnToggleSearch_Click(object sender, System.EventArgs e)
		{
			if(isSearching == false)
			{
				lstDeviceBox.Items.Clear();

				bool success = idblue.StartDeviceSearch();

				// If StartDeviceSearch returns false nothing else changes: isSearching stays
				// false, the timer stays off and the button still reads Search.
				if(success)
				{
					lblStatus.Text = "Searching for Bluetooth devices...";
					btnToggleSearch.Text = "Stop";
					btnToggleSearch.Refresh();
					isSearching = true;
					timer.Enabled = true;
					prgBar.Value = 0;
					btnConnectDevice.Enabled = false;
				}
			}
			else
			{
				lblStatus.Text = "Bluetooth device search cancelled.";
				// Stopping leaves lstDeviceBox and devList as they were, and the connect button
				// keeps whatever state it already had.
				idblue.StopDeviceSearch();
				isSearching = false;
				timer.Enabled = false;
				prgBar.Value = 0;
				btnToggleSearch.Text = "Search";
			}

		}


		/// <summary>
		/// Connects or disconnects depending on ActivationState. When connecting, it addresses the
		/// selected device by the string address from devList. Completion is only seen through
		/// idblue_OnDeviceActivated or idblue_OnConnectFailed, so the status shows Connecting until
		/// one of those handlers runs.
		/// </summary>
		private void btnConnectDevice_Click(object sender, System.EventArgs e)
		{
			if(ActivationState == ActivationStateEnum.Connected)
			{
				idblue.Disconnect();
			}
			else
			{
				if(lstDeviceBox.SelectedIndex == -1)
				{
					MessageBox.Show("Please select a device from the list.");
					return;
				}

				// Relies on lstDeviceBox holding exactly the entries OnSearchComplete added from
				// devList, in the same order.
				string name = devList[lstDeviceBox.SelectedIndex].Name; 
				byte[] addr = devList[lstDeviceBox.SelectedIndex].Address;
				string strAdr = devList[lstDeviceBox.SelectedIndex].AddressStr; 

				idblue.Device = strAdr;
				idblue.PIN = "0000";
				idblue.BeginConnection();
					
				lblStatus.Text = "Connecting...";
			}
		}



		/// <summary>
		/// Busy indicator during a search: with a 1000 ms interval it adds 10 each tick and wraps
		/// after 100, so the bar reads 10, 20 … 100, then 10 again, one cycle every ten seconds.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			if(prgBar.Value == 100)
			{
				prgBar.Value = 0;
			}

			prgBar.Value += 10;
		}




		/// <summary>
		/// Reads the device name and then the PIN into the Settings boxes, stopping at the first
		/// failure. If the PIN read fails, txtName already shows the new name while txtPin keeps
		/// its old text. idblue_OnDeviceActivated also calls it to fill the boxes right after
		/// connecting.
		/// </summary>
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			string name;
			string pinCode;

			try
			{
				ErrorCode ec = idblue.Management.GetName(out name);

				if(ec != ErrorCode.Success )
				{
					MessageBox.Show("Failed retrieving the name");
					return;
				}

				txtName.Text = name;

				ec = idblue.Management.GetPinCode(out pinCode);

				if(ec != ErrorCode.Success)
				{
					MessageBox.Show("Failed retrieving the pin code");
					return;
				}

				txtPin.Text = pinCode;

				lblStatus.Text = "Retrieved settings";

			}
			catch(Exception ex)
			{

				MessageBox.Show(ex.Message);
			}

		}

		/// <summary>
		/// Writes the name and then the PIN to the device in that order. A failed name write
		/// returns before the PIN is touched, and a failed PIN write leaves the new name already
		/// applied.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{

			try
			{
				ErrorCode ec = idblue.Management.SetName(txtName.Text);

				if(ec != ErrorCode.Success)
				{
					MessageBox.Show("Failed retrieving the name");
					return;
				}

				ec = idblue.Management.SetPinCode(txtPin.Text);

				if(ec != ErrorCode.Success)
				{
					MessageBox.Show("Failed retrieving the pin code");
					return;
				}

				lblStatus.Text = "Saved settings";

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Only resets the text boxes; nothing reaches the device until Apply is pressed.
		/// </summary>
		private void btnDefaults_Click(object sender, System.EventArgs e)
		{
			SetDefaultSettings();
		}

		/// <summary>
		/// The focus handlers for the name, PIN and timeout boxes bring up the soft input panel;
		/// nothing in this form turns it off again.
		/// </summary>
		private void txtName_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
		}

		private void txtPin_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
		}

		private void btnConfigDefaults_Click(object sender, System.EventArgs e)
		{
			SetDefaultConfiguration();
		}

		/// <summary>
		/// Calls idblue.RestoreDefaults. If that succeeds, it copies the device's timeouts, modes,
		/// protocol and buzzer setting into the Config controls. The combo box indexes used below
		/// follow the order in which InitializeComponent added the items.
		/// </summary>
		private void btnConfigRefresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				ErrorCode ec = idblue.RestoreDefaults();

				if(ec != ErrorCode.Success)
				{
					MessageBox.Show("Could not retrieve default settings");
					return;
				}
				try
				{
					txtDevTimeout.Text = idblue.DeviceTimeout.ToString();
					
					txtOpTimeout.Text = idblue.RfidTimeout.ToString();

					txtBluetoothTimeout.Text = idblue.BluetoothTimeout.ToString();
			

					switch(idblue.ConnectedMode)
					{
					case ConnectedOpMode.REACTIVE: 
						cbConOpMode.SelectedIndex = 1;
						break;
					case ConnectedOpMode.READ_BLOCK:
						cbConOpMode.SelectedIndex = 2;
						break;
					case ConnectedOpMode.NORMAL:
						cbConOpMode.SelectedIndex = 0;
						break;
					default:
						// An index of -1 leaves the combo with nothing selected;
						// btnConfigApply_Click treats that case by falling back to the first item.
						cbConOpMode.SelectedIndex = -1;
						break;
				
					}

					switch(idblue.DisconnectedMode)
					{
					case DisconnectedOpMode.TAG_VERIFY:
						cbDisOpMode.SelectedIndex = 0;
						break;
					case DisconnectedOpMode.TAG_STORE:
						cbDisOpMode.SelectedIndex = 1;
						break;
					default:
						cbDisOpMode.SelectedIndex = -1;
						break;
				
					}

					switch(idblue.RfidProtocol)
					{
					case RFIDProtocol.ISO15693:
						cbProtocol.SelectedIndex = 0;
						break;
					case RFIDProtocol.TAGIT:
						cbProtocol.SelectedIndex = 1;
						break;
					default:
						cbProtocol.SelectedIndex = -1;
						break;
				
					}

					
					chkBuzzer.Checked = idblue.BuzzerEnabled;

					MessageBox.Show("Loaded configuration.");

					lblStatus.Text = "Loaded configuration";
				}
				catch(IDBluePropertyErrorException)
				{
					// Not available. The device might not be connected!
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Checks the Config tab, writes every value to idblue and then calls SaveDefaults. Any
		/// parse or range error returns before the device is touched.
		/// </summary>
		private void btnConfigApply_Click(object sender, System.EventArgs e)
		{
			Configuration config = new Configuration();
			try
			{
				// Convert.ToInt32 throws FormatException for non-numeric text and
				// OverflowException for values outside Int32; both are caught below.
				config.DevTimeout = System.Convert.ToInt32(txtDevTimeout.Text);
				config.OpTimeout = System.Convert.ToInt32(txtOpTimeout.Text);
				config.BTTimeout = System.Convert.ToInt32(txtBluetoothTimeout.Text);

				// Values above 255 are refused, so 300 stops here while 255 passes.
				if(config.DevTimeout > 255 || config.OpTimeout > 255 || config.BTTimeout >255)
				{
					MessageBox.Show("All timeout numbers must be less than 255");
					return;
				}

			}
			catch(FormatException)
			{
				MessageBox.Show("All timeout values must be valid numbers.");
				return;
			}
			catch(OverflowException)
			{
				MessageBox.Show("One of the timeout numbers is too large.");
				return;
			}
			// These flags note a combo with no valid selection; the combo is moved to index 0 only
			// after the save succeeds, so it then shows the value that was actually sent.
			bool modifiedConOp = false;
			bool modifiedDisOp = false;
			bool modifiedProtc = false;

			switch(cbConOpMode.SelectedIndex)
			{
				// Normal mode ------------------------------------------
			case 0:
				config.ConnectedMode = ConnectedOpMode.NORMAL;
				break;
				// Reactive mode ----------------------------------------
			case 1:
				config.ConnectedMode = ConnectedOpMode.REACTIVE;
				break;

				// Block zero mode --------------------------------------
			case 2:
				config.ConnectedMode = ConnectedOpMode.READ_BLOCK;
				break;

				// Invalid input ----------------------------------------
			default:
				// A missing selection (index -1) is sent as the first item's value; for example an
				// empty protocol box sends ISO15693 and later shows ISO15693.
				config.ConnectedMode = ConnectedOpMode.NORMAL;
				modifiedConOp = true;
				break;
			}

			switch(cbDisOpMode.SelectedIndex)
			{
				// Tag validate mode -----------------------------
			case 0:
				config.DisconnectedMode = DisconnectedOpMode.TAG_VERIFY;
				break;
				// Tag store mode --------------------------------
			case 1:
				config.DisconnectedMode = DisconnectedOpMode.TAG_STORE;
				break;
				// Invalid input ---------------------------------
			default:
				config.DisconnectedMode = DisconnectedOpMode.TAG_VERIFY;
				modifiedDisOp = true;
				break;
			}

			switch(cbProtocol.SelectedIndex)
			{
				// Set ISO protocol --------------------
			case 0:
				config.Protocol = RFIDProtocol.ISO15693;
				break;
				// Set TAGit protocol ------------------
			case 1:
				config.Protocol = RFIDProtocol.TAGIT;
				break;

				// Unknown input, use ISO protocol -----
			default:
				config.Protocol = RFIDProtocol.ISO15693;
				modifiedProtc = true;
				break;
			}

			config.BuzzerEnabled = chkBuzzer.Checked;

			try
			{
				// The values are assigned to idblue one by one; if one assignment throws, the
				// earlier ones have already been set, and SaveDefaults is not called.
				idblue.DeviceTimeout = config.DevTimeout;
				idblue.RfidTimeout = config.OpTimeout;
				idblue.BluetoothTimeout = config.BTTimeout;
				idblue.RfidProtocol = config.Protocol;
				idblue.DisconnectedMode = config.DisconnectedMode;
				idblue.ConnectedMode = config.ConnectedMode;
				idblue.BuzzerEnabled = config.BuzzerEnabled;
				
				ErrorCode ec = idblue.SaveDefaults();

				if(ec != ErrorCode.Success)
				{
					MessageBox.Show("Failed to set configuration");
					return;
				}

				if(modifiedConOp)
				{
					cbConOpMode.SelectedIndex = 0;
				}

				if(modifiedDisOp)
				{
					cbDisOpMode.SelectedIndex = 0;
				}

				if(modifiedProtc)
				{
					cbProtocol.SelectedIndex = 0;
				}

				MessageBox.Show("New configuration is set.");

				lblStatus.Text = "New configuration is set.";
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void txtDevTimeout_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
		}

		private void txtOpTimeout_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
		}

		/// <summary>
		/// Shows the number of tags stored on the device, or a message if the count could not be
		/// read.
		/// </summary>
		private void btnGetEntryCount_Click(object sender, System.EventArgs e)
		{
			int Count;
			ErrorCode ec = idblue.GetTagCount(out Count);
			
			if(ec == ErrorCode.Success)
			{
				txtEntryCount.Text = Count.ToString();
			}
			else
			{
				MessageBox.Show("Could not get the tag count.");
			}
		}

		/// <summary>
		/// Asks the device to clear its stored tags; the list shown in entryView is left as it was
		/// either way.
		/// </summary>
		private void btnClearEntries_Click(object sender, System.EventArgs e)
		{
			ErrorCode ec = idblue.ClearTagList();
			
			if(ec == ErrorCode.Success)
			{
				MessageBox.Show("Tags cleared.");
			}
			else
			{
				MessageBox.Show("Could not clear tags.");
			}
		}

		/// <summary>
		/// Fetches every stored tag and rebuilds entryView. The view is cleared only after a
		/// successful read, so a failure keeps the previous rows.
		/// </summary>
		private void btnGetEntries_Click(object sender, System.EventArgs e)
		{
			Tag[] getTags;
			ErrorCode ec = idblue.GetTagList(out getTags);
			
			if(ec == ErrorCode.Success)
			{
				entryView.Items.Clear();
				
				foreach(Tag tag in getTags)
				{
					// A new ListViewItem already holds one sub-item for its own empty text, which
					// sits under the zero-width first column; the three added sub-items therefore
					// land in the TagId, Timestamp and Data columns.
					ListViewItem item = new ListViewItem();
					ListViewItem.ListViewSubItem idItem = 
						new ListViewItem.ListViewSubItem();
					idItem.Text = tag.Id;
					item.SubItems.Add(idItem);

					ListViewItem.ListViewSubItem tsItem = 
						new ListViewItem.ListViewSubItem();
					tsItem.Text = tag.Timestamp.ToShortDateString() + " " +
						tag.Timestamp.ToShortTimeString();
					item.SubItems.Add(tsItem);
					
					ListViewItem.ListViewSubItem dItem = 
						new ListViewItem.ListViewSubItem();
					dItem.Text =  tag.HexData;
					item.SubItems.Add(dItem);
					

					entryView.Items.Add(item);
				}

				MessageBox.Show("Retrieved all the tags.");

			}
			else
			{
				MessageBox.Show("Could not get the tags.");
			}
		}

		private void txtSetTime_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
		}


		#region bootloader stuff
		/// <summary>
		/// Entry point of the upload worker thread; an exception from the bootloader is reported in
		/// a message box from that thread.
		/// </summary>
		private void BootloaderGo()
		{
			try
			{
				m_BootLoader.BootLoaderThread();
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		/// <summary>
		/// The success, cancel and failure handlers each give back the two buttons that
		/// btnUploadFirmware_Click turned off; only cancel also resets the progress bar.
		/// </summary>
		private void m_BootLoader_BootloadSuccess(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Firmware updated successfully";
			btnUploadFirmware.Enabled = true;
			btnSelectFirmware.Enabled = true;
		}
		private void m_BootLoader_BootloadCanceled(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Operation canceled by user";
			btnUploadFirmware.Enabled = true;
			btnSelectFirmware.Enabled = true;
			prgBar.Value = 0;

		}
		private void m_BootLoader_BootloadFailed(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Firmware updated failed";
			btnSelectFirmware.Enabled = true;
			btnUploadFirmware.Enabled = true;
		}

		/// <summary>
		/// Copies the bootloader's progress straight into the bar, so Progress has to stay within
		/// the bar's range, 0 to 100 by default, or setting Value throws.
		/// </summary>
		private void Data_ProgressChanged(object sender, System.EventArgs e)
		{
			prgBar.Value = m_BootLoader.Data.Progress;
		}

		/// <summary>
		/// Each new activity restarts the bar at 0, so progress is shown per phase rather than for
		/// the whole upload.
		/// </summary>
		private void Data_ActivityTextChanged(object sender, System.EventArgs e)
		{
			lblStatus.Text = m_BootLoader.Data.ActivityText;
			prgBar.Value = 0;
		}
		#endregion


		/// <summary>
		/// Marks the form connected, turns Connect into Disconnect, blocks new searches and enables
		/// the device-dependent buttons. The upload button is not among them; it still needs a
		/// loaded file. Ends by loading the device name and PIN through btnRefresh_Click.
		/// </summary>
		private void idblue_OnDeviceActivated()
		{
			lblStatus.Text = "Connected";
			
			ActivationState = ActivationStateEnum.Connected;


			btnConnectDevice.Text = "Disconnect";
			btnToggleSearch.Enabled = false;
			btnSettingsApply.Enabled = true;
			btnSetingsRefresh.Enabled = true;
			btnConfigApply.Enabled = true;
			btnConfigRefresh.Enabled = true;

			btnGetIDBlueTime.Enabled = true;
			btnUpdateToIDBlue.Enabled = true;
			btnGetEntries.Enabled = true;
			btnClearEntries.Enabled = true;
			btnGetEntryCount.Enabled = true;

			btnRefresh_Click(this,  new EventArgs());
		}


		/// <summary>
		/// Reverses the activation handler and also turns the upload button off, so after a
		/// disconnect a firmware file must be loaded again before another upload.
		/// </summary>
		private void idblue_OnDeviceDeactivated()
		{
			lblStatus.Text = "Disconnected";
			ActivationState = ActivationStateEnum.Disconnected;
			
			btnConnectDevice.Text = "Connect";
			btnToggleSearch.Enabled = true;

			btnUploadFirmware.Enabled = false;

			btnSettingsApply.Enabled = false;
			btnSetingsRefresh.Enabled = false;

			btnConfigApply.Enabled = false;
			btnConfigRefresh.Enabled = false;

			btnGetIDBlueTime.Enabled = false;
			btnUpdateToIDBlue.Enabled = false;

			btnGetEntries.Enabled = false;
			btnClearEntries.Enabled = false;
			btnGetEntryCount.Enabled = false;
		}



		/// <summary>
		/// Ends the search state and replaces devList with the devices found. Each device is listed
		/// as its name followed by its address in brackets, in the same order as devList. Connect
		/// is enabled only if at least one device came back; a null result adds nothing and leaves
		/// Connect as it was.
		/// </summary>
		private void idblue_OnSearchComplete()
		{
			btnToggleSearch.Text = "Search";
			timer.Enabled = false;
			prgBar.Value = 0;
			devList = idblue.GetDevices();
			if(devList != null)
			{
				foreach (Device dev in devList)
				{
					lstDeviceBox.Items.Add(
						dev.Name +" [" + dev.AddressStr +"]");
				}
 			}

			if(devList != null && devList.Length > 0)
				btnConnectDevice.Enabled = true;

			lblStatus.Text = "Search complete";

			isSearching = false;


		}


		/// <summary>
		/// Fills the name and PIN boxes only; the device is not changed until Apply.
		/// </summary>
		void SetDefaultSettings()
		{
			txtName.Text = "IDBlue";
			txtPin.Text = "0000";
		}
		
		/// <summary>
		/// Index 0 picks the first item of each combo: Normal, Tag Verify and ISO15693.
		/// </summary>
		void SetDefaultConfiguration()
		{
			txtOpTimeout.Text = "4";
			txtDevTimeout.Text = "2";
			txtBluetoothTimeout.Text = "0";
			cbConOpMode.SelectedIndex = 0;
			cbDisOpMode.SelectedIndex = 0;
			cbProtocol.SelectedIndex = 0;
			chkBuzzer.Checked = true;
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.ShowDialog();
		}

		private void tabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		private void tbSettings_EnabledChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Starts ctlpnl.exe with the argument string shown, through the wrapper below; the return
		/// value is not checked.
		/// </summary>
		private void btnSystemTime_Click(object sender, System.EventArgs e)
		{
			CreateProcess("ctlpnl.exe", "cplmain.cpl,16,0", null);
		}

		/// <summary>
		/// Reads the device clock. DateTime.MinValue is shown as Not Set rather than as a date.
		/// </summary>
		private void btnGetIDBlueTime_Click(object sender, System.EventArgs e)
		{

			try
			{
				DateTime dt = idblue.Timestamp;

				if(dt == DateTime.MinValue)
				{
					txtDate.Text = "Not Set";
				}
				else
				{
					txtDate.Text = dt.ToShortDateString() + " " + dt.ToShortTimeString();
				}
			}
			catch(IDBluePropertyErrorException)
			{
				MessageBox.Show("Couldn't get the time from IDBlue.");
			}
		}
		
		
		/// <summary>
		/// Asks for confirmation, defaulting to Yes, before writing the handheld's clock to the
		/// device.
		/// </summary>
		private void btnUpdateToIDBlue_Click(object sender, System.EventArgs e)
		{
			DateTime dt = DateTime.Now;
			string time = dt.ToLongDateString() + " " +
				dt.ToShortTimeString();

			DialogResult dlg = MessageBox.Show("The time which will be set " + 
				"on IDBlue will be " + time + ". Do you wish to "+ 
				" continue?", "Update Time", MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

			if(dlg == DialogResult.Yes)
			{
				try
				{
					// The time is taken again after the dialog closes, so the value written can be
					// later than the one shown in the prompt by however long the user took to
					// answer.
					dt= DateTime.Now;
					idblue.Timestamp = dt;
					txtDate.Text = dt.ToShortDateString() + " " + dt.ToShortTimeString();
				}
				catch(IDBluePropertyErrorException)
				{
					MessageBox.Show("Could not set the time on IDBlue.");
				}
			}
		}

		/// <summary>
		/// Wraps the native import with null pointers for the attributes, environment and
		/// directory, no inherited handles, no creation flags and a 128-byte startup-info buffer. A
		/// null pi is replaced by a fresh ProcessInfo. Any nonzero native result counts as success.
		/// </summary>
		public bool CreateProcess(string ExeName, string CmdLine, ProcessInfo pi)
		{
			if(pi == null) pi = new ProcessInfo();
			byte[] si = new byte[128];
			int retVal = CreateProcess(ExeName, CmdLine, IntPtr.Zero, 
				IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, si, pi);
			return retVal == 0 ? false : true;
		}

		/// <summary>
		/// Only reports the failure; the form stays disconnected and the connect button keeps its
		/// Connect text.
		/// </summary>
		private void idblue_OnConnectFailed()
		{
			MessageBox.Show("Connection to device could not be established");
		}
	}
}
