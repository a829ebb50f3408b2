/*
 * Shows each asset's ID in a list, previews the selected asset's Image and returns the chosen
 * asset through SelectedAsset.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Jalsavex.Manager.Data;

namespace Jalsavex.Manager.Controls
{
	/// <summary>
	/// Lists the demo's assets (the pictures in the image folder) by ID with a preview of the one
	/// chosen; SelectedAsset is that asset, or null when none is chosen.
	/// </summary>
	public class ChangeImageForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstAssets;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		private ArrayList m_assets;

		/// <summary>
		/// The list shows the assets' IDs in the order of the assets.
		/// </summary>
		public ChangeImageForm(ArrayList assets)
		{
			InitializeComponent();

			m_assets = assets;
			foreach (Asset asset in assets)
			{
				// Items are added in the order of the array list, so a list index is also an index
				// into m_assets, which SelectedAsset relies on.
				lstAssets.Items.Add(asset.ID);
			}
		}

		public Asset SelectedAsset
		{
			// SelectedIndex is -1 when nothing is selected, which gives null.
			get { return lstAssets.SelectedIndex < 0 ? null : (Asset)m_assets[lstAssets.SelectedIndex]; }
		}

		private void lstAssets_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Asset asset = SelectedAsset;
			pictureBox1.Image = asset == null ? null : asset.Image;
			// OK can be pressed only while an asset is selected.
			btnOk.Enabled = asset != null;
		}

		private void InitializeComponent()
		{
			this.lstAssets = new System.Windows.Forms.ListBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstAssets
			// 
			this.lstAssets.Location = new System.Drawing.Point(8, 8);
			this.lstAssets.Name = "lstAssets";
			this.lstAssets.Size = new System.Drawing.Size(120, 160);
			this.lstAssets.SelectedIndexChanged += new System.EventHandler(this.lstAssets_SelectedIndexChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Location = new System.Drawing.Point(136, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(160, 160);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(64, 176);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 23);
			this.btnOk.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(160, 176);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// ChangeImageForm
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(158)), ((System.Byte)(169)), ((System.Byte)(199)));
			this.ClientSize = new System.Drawing.Size(304, 208);
			this.Controls.Add(this.lstAssets);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ChangeImageForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Change Image";
			this.ResumeLayout(false);
		}
	}
}
