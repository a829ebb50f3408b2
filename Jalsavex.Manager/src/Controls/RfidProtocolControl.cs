using System;
using System.Drawing;
using System.Windows.Forms;
using Jalsavex.IDBlue;

namespace Jalsavex.Manager.Controls
{
	/// <summary>
	/// Shows the connected reader's RFID protocol and sets the one chosen. It reads the protocol
	/// when the reader connects and when it is shown; without a connection it is disabled.
	/// </summary>
	public class RfidProtocolControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbProtocol;

		private Registry m_registry = null;
		// Set while the box shows what the reader holds, so that showing it writes nothing back.
		private bool m_showing = false;

		public RfidProtocolControl()
		{
			InitializeComponent();
			cmbProtocol.Items.AddRange(Enum.GetNames(typeof(RFIDProtocol)));
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cmbProtocol = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 23);
			this.label1.Text = "RFID Protocol";
			// 
			// cmbProtocol
			// 
			this.cmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProtocol.Location = new System.Drawing.Point(120, 8);
			this.cmbProtocol.Name = "cmbProtocol";
			this.cmbProtocol.Size = new System.Drawing.Size(120, 21);
			this.cmbProtocol.SelectedIndexChanged += new System.EventHandler(this.cmbProtocol_SelectedIndexChanged);
			// 
			// RfidProtocolControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbProtocol);
			this.Name = "RfidProtocolControl";
			this.Size = new System.Drawing.Size(296, 40);
			this.Load += new System.EventHandler(this.RfidProtocolControl_Load);
			this.ResumeLayout(false);
		}

		private void RfidProtocolControl_Load(object sender, System.EventArgs e)
		{
			if (!DesignMode)
			{
				m_registry = Registry.GetInstance();
				m_registry.ConnectedChanged += new EventHandler(m_registry_ConnectedChanged);
				ShowProtocol();
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && m_registry != null)
				ShowProtocol();
		}

		/// <summary>
		/// Only the control on the screen shown asks the reader; another is brought up to date
		/// when it is shown.
		/// </summary>
		private void m_registry_ConnectedChanged(object sender, EventArgs e)
		{
			if (Visible)
				ShowProtocol();
		}

		private void ShowProtocol()
		{
			cmbProtocol.Enabled = m_registry.Connected;
			if (m_registry.Connected)
			{
				m_showing = true;
				try
				{
					cmbProtocol.SelectedItem = m_registry.IDBlueDriver.RfidProtocol.ToString();
				}
				catch (IDBluePropertyErrorException)
				{
				}
				m_showing = false;
			}
		}

		private void cmbProtocol_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_showing || m_registry == null || !m_registry.Connected)
				return;
			try
			{
				m_registry.IDBlueDriver.RfidProtocol = (RFIDProtocol)Enum.Parse(typeof(RFIDProtocol), (string)cmbProtocol.SelectedItem);
			}
			catch (IDBluePropertyErrorException x)
			{
				new MessageForm(this, "Could not set the RFID protocol: " + x.Message).ShowDialog();
				ShowProtocol();
			}
		}
	}
}
