/*
 * Shows three text boxes for the demo title and the two field names. The Settings setter fills the
 * boxes and the getter reads them back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalsavex.Manager.Data;

namespace Jalsavex.Manager.Controls
{
	/// <summary>
	/// Edits the asset demo's title and the names of its two fields. Settings takes the current
	/// values and gives back what the boxes hold; the caller copies them when the answer is OK.
	/// </summary>
	public class DemoSettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtFirstField;
		private System.Windows.Forms.TextBox txtSecondField;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public DemoSettingsForm()
		{
			InitializeComponent();
		}

		public DemoSettings Settings
		{
			get
			{
				// Each get builds a new DemoSettings from the boxes, so later changes to the
				// returned object do not reach the form.
				DemoSettings settings = new DemoSettings();
				settings.DemoTitle = txtTitle.Text;
				settings.FirstFieldName = txtFirstField.Text;
				settings.SecondFieldName = txtSecondField.Text;
				return settings;
			}
			set
			{
				// A null value throws here.
				txtTitle.Text = value.DemoTitle;
				txtFirstField.Text = value.FirstFieldName;
				txtSecondField.Text = value.SecondFieldName;
			}
		}

		/// <summary>
		/// The three label and box rows are laid out 32 pixels apart, at Y 16, 48 and 80. MaxLength
		/// limits only typing to 16 characters, not text set through Settings.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.txtFirstField = new System.Windows.Forms.TextBox();
			this.txtSecondField = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			string[] captions = { "Demo Title", "First Field Name", "Second Field Name" };
			TextBox[] boxes = { this.txtTitle, this.txtFirstField, this.txtSecondField };
			for (int i = 0; i < boxes.Length; i++)
			{
				Label label = new Label();
				label.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				label.ForeColor = System.Drawing.Color.White;
				label.Location = new System.Drawing.Point(8, 16 + i * 32);
				label.Size = new System.Drawing.Size(120, 23);
				label.Text = captions[i];
				boxes[i].Location = new System.Drawing.Point(136, 16 + i * 32);
				boxes[i].MaxLength = 16;
				boxes[i].Size = new System.Drawing.Size(144, 20);
				this.Controls.Add(label);
				this.Controls.Add(boxes[i]);
			}
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(56, 120);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 23);
			this.btnOk.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(152, 120);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.Text = "Cancel";
			// 
			// DemoSettingsForm
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(158)), ((System.Byte)(169)), ((System.Byte)(199)));
			this.ClientSize = new System.Drawing.Size(288, 156);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DemoSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Demo Settings";
			this.ResumeLayout(false);
		}
	}
}
