using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MivoTix.WinControls.HexEditor
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	internal class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblCopy;
		/// <summary>
		/// The designer gives this label the text "Version: ", and the constructor appends the
		/// assembly version to it.
		/// </summary>
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.LinkLabel linkHome;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtLicense;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Designer Events

		internal About()
		{
			// This must run first, because it creates the labels and the link that the rest of the
			// constructor writes to.
			InitializeComponent();

			Type thisClass = typeof (HexEdit);
			Assembly thisAssembly  = thisClass.Module.Assembly;
			// The resource name is resolved relative to HexEdit's namespace, and the colour of the
			// top-left pixel becomes transparent.
			Stream resourceStream = thisAssembly.GetManifestResourceStream(thisClass, "HexEditToolBox.bmp");
			Bitmap icoImage = new Bitmap(resourceStream);
			icoImage.MakeTransparent(icoImage.GetPixel(0,0));
			resourceStream.Close();
			Icon ico = Icon.FromHandle(icoImage.GetHicon());
			this.Icon = ico;

			string link = "http://www.vendor.example";
			this.linkHome.Text = link;
			// One link spans the whole text and carries the address as LinkData for the click
			// handler.
			this.linkHome.Links.Add(0, link.Length, link);
			this.linkHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(Link_LinkClicked);
			AssemblyName assemblyName = thisAssembly.GetName();
			this.lblVersion.Text += assemblyName.Version.ToString();
			AssemblyCopyrightAttribute copyrights = (AssemblyCopyrightAttribute)thisAssembly.GetCustomAttributes(typeof (AssemblyCopyrightAttribute), false)[0];
			
			this.lblCopy.Text = copyrights.Copyright;
			this.txtLicense.Text = "Jane Sample, Single User License.";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));			this.btnOK = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblCopy = new System.Windows.Forms.Label();
			this.linkHome = new System.Windows.Forms.LinkLabel();
			this.lblVersion = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtLicense = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// btnOK
			//
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(314, 226);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			// pictureBox1
			//
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(402, 112);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			//
			// lblCopy
			//
			this.lblCopy.Location = new System.Drawing.Point(8, 144);
			this.lblCopy.Name = "lblCopy";
			this.lblCopy.Size = new System.Drawing.Size(384, 16);
			this.lblCopy.TabIndex = 2;
			this.lblCopy.Text = "@";
			//
			// linkHome
			//
			this.linkHome.Location = new System.Drawing.Point(232, 120);
			this.linkHome.Name = "linkHome";
			this.linkHome.Size = new System.Drawing.Size(160, 16);
			this.linkHome.TabIndex = 1;
			this.linkHome.TabStop = true;
			this.linkHome.Text = "http://www.vendor.example";
			//
			// lblVersion
			//
			this.lblVersion.Location = new System.Drawing.Point(8, 120);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(216, 16);
			this.lblVersion.TabIndex = 4;
			this.lblVersion.Text = "Version: ";
			//
			// label1
			//
			this.label1.Location = new System.Drawing.Point(8, 168);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "License:";
			//
			// txtLicense
			//
			this.txtLicense.Location = new System.Drawing.Point(56, 168);
			this.txtLicense.Multiline = true;
			this.txtLicense.Name = "txtLicense";
			this.txtLicense.ReadOnly = true;
			this.txtLicense.Size = new System.Drawing.Size(272, 40);
			this.txtLicense.TabIndex = 0;
			this.txtLicense.TabStop = false;
			this.txtLicense.Text = "";
			//
			// label2
			//
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.Location = new System.Drawing.Point(8, 216);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(382, 2);
			this.label2.TabIndex = 6;
			this.label2.Text = "label2";
			//
			// About
			//
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(402, 256);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtLicense);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.linkHome);
			this.Controls.Add(this.lblCopy);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Link_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) 
		{
			LinkLabel link = sender as LinkLabel;
			// Marks the clicked link as visited, then starts its LinkData as a process so the
			// shell opens it.
			link.Links[link.Links.IndexOf(e.Link)].Visited = true;
			System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
		}
	}
}
