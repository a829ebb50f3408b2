/*
 * Provides one hidden, borderless, zero-size form whose window handle GetInstance creates on first
 * use. Each Raise method fires its matching internal event only if a handler is attached. Each
 * ignores its sender and e, and has the EventHandler signature, so it can be wrapped in an
 * EventHandler delegate.
 */
using System;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Summary description for InvokeForm.
	/// </summary>
	public class InvokeForm : System.Windows.Forms.Form, IAsyncEvents
	{
		#region Variables
		/// <summary>
		/// Created by the first GetInstance call and returned to every later caller; the null check
		/// takes no lock.
		/// </summary>
		private static InvokeForm m_instance = null;

		public static InvokeForm GetInstance()
		{
			if (null == m_instance) 
			{
				m_instance = new InvokeForm();
				m_instance.Text = "";
				m_instance.Hide();
				// Invoke needs the window handle, which Hide does not create: it is made here, on the
				// thread that first asks for the form (the application's UI thread).
				IntPtr handle = m_instance.Handle;
			}
			return m_instance;
		}
		#endregion //Variables

		#region Construction / Destruction

		/// <summary>
		/// Protected, so instances come only from GetInstance or subclasses.
		/// </summary>
		protected InvokeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Designer Stuff
		private void InitializeComponent()
		{
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ClientSize = new System.Drawing.Size(0, 0);
			this.Text = "InvokeForm";

		}
		#endregion
		#endregion Construction / Destruction

		#region Events called
		/// <summary>
		/// Handlers take no arguments; the sender and e given to the Raise method are not passed
		/// on.
		/// </summary>
		internal event AsyncReadBlock OnAsyncReadBlock;

		public void RaiseAsyncReadBlock(object sender , System.EventArgs e)
		{
			if (null != OnAsyncReadBlock)
				OnAsyncReadBlock();
		}

		internal event AsyncWroteBlock OnAsyncWroteBlock;

		public void RaiseAsyncWriteBlock(object sender , System.EventArgs e)
		{
			if (null != OnAsyncWroteBlock)
				OnAsyncWroteBlock();
		}

		internal event AsyncTagIdRead OnAsyncTagIdRead;

		public void RaiseAsyncTagid(object sender , System.EventArgs e)
		{
			if (null != OnAsyncTagIdRead)
				OnAsyncTagIdRead();
		}

		internal event AsyncButtonPress OnAsyncButtonPress;

		public void RaiseAsyncButtonPress(object sender , System.EventArgs e)
		{
			if (null != OnAsyncButtonPress)
				OnAsyncButtonPress();
		}

		internal event AsyncDriverTagEvent OnAsyncReadBlocks;

		public void RaiseAsyncReadBlocks(object sender , System.EventArgs e)
		{
			if (null != OnAsyncReadBlocks)
				OnAsyncReadBlocks();
		}

		internal event DeviceEvent OnConnectFailed;

		public void RaiseConnectFailed(object sender , System.EventArgs e)
		{
			if (null != OnConnectFailed)
				OnConnectFailed();
		}
		#endregion //Events called
	}
}
