/*
 * Lets the user choose the reader to connect to. The constructor fills the address box from the
 * saved settings. Search starts a device search on the driver, and its completion is posted to the
 * UI thread to fill the list. Picking a row copies that row's address into the box. OK builds a
 * Device from the box, sets it on the driver and saves it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalsavex.IDBlue;

namespace IDBlueDemo
{
	/// <summary>
	/// File > Setup: picks the IDBlue reader to connect to, from the driver's device search or
	/// typed as an address, and saves it with Utility.SetDeviceSettings for the next start.
	/// </summary>
	public class ConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDevices;
		private System.Windows.Forms.ListBox lstDevices;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private IDBlueNET driver;
		/// <summary>
		/// Replaced by each search result and listed in the same order, so a list box index is also
		/// an index into this array.
		/// </summary>
		private Device[] devices = new Device[0];

		public ConfigForm(IDBlueNET driver)
		{
			this.driver = driver;
			InitializeComponent();
			Device device = Utility.GetDeviceSettings();
			if (device != null)
				txtAddress.Text = device.AddressStr;
			driver.OnSearchComplete += new SearchComplete(driver_OnSearchComplete);
		}

		protected override void OnClosed(EventArgs e)
		{
			// A new delegate for the same method and object removes the one the constructor added,
			// so the driver no longer calls into this form once it is closed.
			driver.OnSearchComplete -= new SearchComplete(driver_OnSearchComplete);
			base.OnClosed(e);
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			btnSearch.Enabled = false;
			lblStatus.Text = "Searching...";
			if (!driver.StartDeviceSearch())
			{
				btnSearch.Enabled = true;
				lblStatus.Text = "Search could not start.";
			}
		}

		/// <summary>
		/// The driver reports the end of the search on its own thread.
		/// </summary>
		private void driver_OnSearchComplete()
		{
			this.BeginInvoke(new EventHandler(ShowDevices));
		}

		private void ShowDevices(object sender, System.EventArgs e)
		{
			devices = driver.GetDevices();
			lstDevices.Items.Clear();
			foreach (Device d in devices)
				lstDevices.Items.Add(d.Name + " (" + d.AddressStr + ")");
			lblStatus.Text = devices.Length + " device(s) found.";
			btnSearch.Enabled = true;
		}

		private void lstDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstDevices.SelectedIndex != -1)
				txtAddress.Text = devices[lstDevices.SelectedIndex].AddressStr;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Device device;
			try
			{
				// The name comes from the selected row and is empty when the address was only
				// typed. A FormatException from building the Device shows its message and leaves
				// the dialog open.
				string name = lstDevices.SelectedIndex != -1 ? devices[lstDevices.SelectedIndex].Name : "";
				device = new Device(name, txtAddress.Text);
			}
			catch (FormatException fe)
			{
				MessageBox.Show(fe.Message, "Setup");
				return;
			}
			driver.Device = device.AddressStr;
			if (!Utility.SetDeviceSettings(device))
				MessageBox.Show("The settings could not be saved.", "Setup");
			// Reached even when saving fails, so the dialog still closes with OK and the driver
			// keeps the new address.
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lblDevices = new System.Windows.Forms.Label();
			this.lstDevices = new System.Windows.Forms.ListBox();
			this.btnSearch = new System.Windows.Forms.Button();
			this.lblAddress = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// lblDevices
			// 
			this.lblDevices.Location = new System.Drawing.Point(8, 8);
			this.lblDevices.Size = new System.Drawing.Size(144, 20);
			this.lblDevices.Text = "IDBlue devices:";
			// 
			// lstDevices
			// 
			this.lstDevices.Location = new System.Drawing.Point(8, 32);
			this.lstDevices.Size = new System.Drawing.Size(224, 96);
			this.lstDevices.SelectedIndexChanged += new System.EventHandler(this.lstDevices_SelectedIndexChanged);
			// 
			// btnSearch
			// 
			this.btnSearch.Location = new System.Drawing.Point(160, 4);
			this.btnSearch.Size = new System.Drawing.Size(72, 24);
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// lblAddress
			// 
			this.lblAddress.Location = new System.Drawing.Point(8, 140);
			this.lblAddress.Size = new System.Drawing.Size(64, 20);
			this.lblAddress.Text = "Address:";
			// 
			// txtAddress
			// 
			this.txtAddress.Location = new System.Drawing.Point(72, 136);
			this.txtAddress.Size = new System.Drawing.Size(160, 22);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 168);
			this.lblStatus.Size = new System.Drawing.Size(224, 20);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(96, 196);
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(168, 196);
			this.btnCancel.Size = new System.Drawing.Size(64, 24);
			this.btnCancel.Text = "Cancel";
			// 
			// ConfigForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(240, 228);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.btnSearch);
			this.Controls.Add(this.lstDevices);
			this.Controls.Add(this.lblDevices);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = "Setup";
		}
	}
}
