/*
 * Shows a dialog without a control box, holding a message and Yes/No buttons. On load it centres
 * itself over the parent's top-level window and replaces the designer placeholder text with the
 * supplied message. Either button records the choice in DialogResult and disposes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalsavex.Manager.Controls
{
    public class YesNoForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;

		private Control m_parent = null;
		private string m_msg = string.Empty;

		private System.ComponentModel.Container components = null;

		public YesNoForm(Control parent, string msg)
		{
			InitializeComponent();

			m_parent = parent;
			m_msg = msg;			
		}

		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.ForeColor = System.Drawing.Color.White;
			this.lblMessage.Location = new System.Drawing.Point(0, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(192, 88);
			this.lblMessage.TabIndex = 31;
			this.lblMessage.Text = "Please press the IDBlue button to update tag data.";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnYes
			// 
			this.btnYes.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnYes.Location = new System.Drawing.Point(8, 96);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(80, 23);
			this.btnYes.TabIndex = 32;
			this.btnYes.Text = "Yes";
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			// 
			this.btnNo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnNo.Location = new System.Drawing.Point(104, 96);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(80, 23);
			this.btnNo.TabIndex = 33;
			this.btnNo.Text = "No";
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// YesNoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(158)), ((System.Byte)(169)), ((System.Byte)(199)));
			this.ClientSize = new System.Drawing.Size(192, 132);
			this.ControlBox = false;
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.lblMessage);
			this.Name = "YesNoForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.YesNoForm_Load);
			this.ResumeLayout(false);

		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Yes;

			Dispose();
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.No;

			Dispose();
		}

		private void YesNoForm_Load(object sender, System.EventArgs e)
		{
			if(m_parent != null)
			{
				// Centres the form on the parent's top-level window: with window X 100, width 240
				// and form width 200, x = 100 + 120 - 100 = 120.
				int x = m_parent.TopLevelControl.Bounds.X + (m_parent.TopLevelControl.Size.Width / 2) - (Size.Width / 2);
				int y = m_parent.TopLevelControl.Bounds.Y + (m_parent.TopLevelControl.Size.Height / 2) - (Size.Height / 2);
				SetBounds(x, y, Width, Height);
			}

			lblMessage.Text = m_msg;
			BringToFront();
		}
	}
}
