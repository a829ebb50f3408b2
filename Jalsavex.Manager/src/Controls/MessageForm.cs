/*
 * Shows a message that can be closed only by OK or Enter, because the control box is off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalsavex.Manager.Controls
{
	/// <summary>
	/// Modal message with an OK button, centred over the parent's top-level window when shown, as
	/// YesNoForm is.
	/// </summary>
	public class MessageForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		/// <summary>
		/// Protected so that WriteWaitForm can turn this button into its Cancel button.
		/// </summary>
		protected System.Windows.Forms.Button btnOk;

		/// <summary>
		/// When null, the form keeps its default position.
		/// </summary>
		private Control m_parent = null;

		public MessageForm(Control parent, string msg)
		{
			InitializeComponent();

			m_parent = parent;
			lblMessage.Text = msg;
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.ForeColor = System.Drawing.Color.White;
			this.lblMessage.Location = new System.Drawing.Point(0, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(240, 88);
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(80, 96);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 23);
			this.btnOk.Text = "OK";
			// 
			// MessageForm
			// 
			this.AcceptButton = this.btnOk;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(158)), ((System.Byte)(169)), ((System.Byte)(199)));
			this.ClientSize = new System.Drawing.Size(240, 132);
			this.ControlBox = false;
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.lblMessage);
			this.Name = "MessageForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.MessageForm_Load);
			this.ResumeLayout(false);
		}

		private void MessageForm_Load(object sender, System.EventArgs e)
		{
			if(m_parent != null)
			{
				// For example, a top-level window at X 100 that is 800 wide and a form 250 wide
				// give 100 + 400 - 125 = 375. Y is worked out the same way from the heights.
				int x = m_parent.TopLevelControl.Bounds.X + (m_parent.TopLevelControl.Size.Width / 2) - (Size.Width / 2);
				int y = m_parent.TopLevelControl.Bounds.Y + (m_parent.TopLevelControl.Size.Height / 2) - (Size.Height / 2);
				SetBounds(x, y, Width, Height);
			}
			BringToFront();
		}
	}
}
