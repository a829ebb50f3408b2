/*
 * Lists the names of the *.bmp files directly in the given folder and previews the selected file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IDBlueDemo
{
	/// <summary>
	/// Lets the user pick one of the asset pictures (*.bmp) in a folder; ImageFileName is the
	/// chosen file's name, such as "prin.bmp".
	/// </summary>
	public class ImageSelector : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstImages;
		private System.Windows.Forms.PictureBox picPreview;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private string path;

		public ImageSelector(string path)
		{
			this.path = path;
			InitializeComponent();
			foreach (FileInfo fi in new DirectoryInfo(path).GetFiles("*.bmp"))
				lstImages.Items.Add(fi.Name);
		}

		public string ImageFileName
		{
			// Null when nothing is selected.
			get { return (string)lstImages.SelectedItem; }
			set { lstImages.SelectedItem = value; }
		}

		private void lstImages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = lstImages.SelectedIndex != -1;
			// The previous bitmap is disposed before it is replaced, because each Bitmap built
			// from a file holds that file and its image resources until disposed.
			if (picPreview.Image != null)
				picPreview.Image.Dispose();
			// The full path is rebuilt from the folder and the listed name, since only names are
			// listed. OK is enabled only while a file is selected.
			picPreview.Image = btnOK.Enabled ? new Bitmap(Path.Combine(path, ImageFileName)) : null;
		}

		private void InitializeComponent()
		{
			this.lstImages = new System.Windows.Forms.ListBox();
			this.picPreview = new System.Windows.Forms.PictureBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// lstImages
			// 
			this.lstImages.Location = new System.Drawing.Point(8, 8);
			this.lstImages.Size = new System.Drawing.Size(104, 160);
			this.lstImages.SelectedIndexChanged += new System.EventHandler(this.lstImages_SelectedIndexChanged);
			// 
			// picPreview
			// 
			this.picPreview.Location = new System.Drawing.Point(120, 8);
			this.picPreview.Size = new System.Drawing.Size(112, 88);
			this.picPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(120, 144);
			this.btnOK.Size = new System.Drawing.Size(52, 24);
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(180, 144);
			this.btnCancel.Size = new System.Drawing.Size(52, 24);
			this.btnCancel.Text = "Cancel";
			// 
			// ImageSelector
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(240, 176);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.picPreview);
			this.Controls.Add(this.lstImages);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = "Select Image";
		}
	}
}
