/*
 * Shows a fixed title and the running assembly's version.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace IDBlueDemo
{
	/// <summary>
	/// Help > About: the program's name and version.
	/// </summary>
	public class HelpAboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnOK;

		public HelpAboutForm()
		{
			InitializeComponent();
			// The version is read when the form is built. OK closes the form through its
			// DialogResult, and so does Enter.
			this.lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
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
			this.lblTitle.Text = "IDBlue Asset Demo";
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.lblVersion.Location = new System.Drawing.Point(8, 48);
			this.lblVersion.Size = new System.Drawing.Size(224, 20);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(88, 88);
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.Text = "OK";
			// 
			// HelpAboutForm
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(240, 128);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = "About";
		}
	}
}
