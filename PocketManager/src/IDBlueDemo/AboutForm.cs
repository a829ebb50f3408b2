/*
 * Shows a fixed-size About dialog whose version lines come, at construction, from the running
 * assembly and the assembly holding IDBlueNET; its OK button gives DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace IDBlueDemo
{
	/// <summary>
	/// About: the program's name and version, and the library's.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnOK;

		public AboutForm()
		{
			InitializeComponent();
			// This must follow InitializeComponent, which creates lblVersion; before that call the
			// field is null.
			this.lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version + "\r\n" +
				"IDBlue library " + typeof(Jalsavex.IDBlue.IDBlueNET).Assembly.GetName().Version;
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(8, 16);
			this.lblTitle.Size = new System.Drawing.Size(224, 24);
			this.lblTitle.Text = "IDBlue Manager";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 48);
			this.lblVersion.Size = new System.Drawing.Size(224, 36);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(88, 96);
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(240, 132);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = "About";
		}
	}
}
