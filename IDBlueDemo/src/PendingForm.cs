/*
 * Shows a fixed-size dialog with a waiting message and a Cancel button that dismisses it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IDBlueDemo
{
	public class PendingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblWaiting;
		private System.Windows.Forms.Button btnCancel;

		public PendingForm()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.lblWaiting = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// lblWaiting
			// 
			this.lblWaiting.Location = new System.Drawing.Point(16, 16);
			this.lblWaiting.Size = new System.Drawing.Size(208, 20);
			this.lblWaiting.Text = "Waiting for button press.";
			this.lblWaiting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(80, 56);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// PendingForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.ClientSize = new System.Drawing.Size(240, 88);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblWaiting);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "PendingForm";
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult before Close lets a ShowDialog caller receive Cancel as the
			// result.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

	}
}
