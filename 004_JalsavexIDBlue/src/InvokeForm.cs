/*
 * Hidden, untitled singleton form that holds the delegates for asynchronous device events. Library
 * code subscribes through the internal On... events, whose add and remove accessors are
 * synchronized. The public Raise... methods fire the matching private event with no arguments and
 * do nothing when no subscriber is attached. Each Raise method has the (object, EventArgs) handler
 * shape, so it can be attached directly to other events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.CompilerServices;

using Jalsavex.IDBlue.Lowlevel;

namespace Jalsavex.IDBlue
{
	public class InvokeForm : Form, IAsyncEvents
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private MainMenu mainMenu1;
		
		#region Asynchronous Event Handler Methods
		/// <summary>
		/// Each private event is the backing store for one internal event below and is fired by the
		/// matching Raise method.
		/// </summary>
		private event AsyncReadBlock _AsyncReadBlock;
		private event AsyncWroteBlock _AsyncWroteBlock;
		private event AsyncTagIdRead _AsyncTagIdRead;
		private event AsyncButtonPress _AsyncButtonPress;
		private event AsyncDriverTagEvent _AsyncDriverTagEvent;
		private event DeviceEvent _ConnectFailed;
	
		#region Async Control Event Handlers
		/// <summary>
		/// Fire when Blutooth device is in asynchronous read block mode
		/// </summary>
		internal event AsyncReadBlock OnAsyncReadBlock 
		{
			// Synchronized on an instance accessor locks on this form, so add and remove calls on
			// one instance run one at a time.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _AsyncReadBlock += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _AsyncReadBlock -= value; }

		}

		/// <summary>
		/// Fire when Blutooth device is in asynchronous write block mode
		/// </summary>
		internal event AsyncWroteBlock OnAsyncWroteBlock 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _AsyncWroteBlock += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _AsyncWroteBlock -= value; }

		}

		
		/// <summary>
		/// Fire when trigger for async tagid mode has been triggered
		/// </summary>
		internal event AsyncTagIdRead OnAsyncTagIdRead
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _AsyncTagIdRead += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _AsyncTagIdRead -= value; }

		}

		
		internal event AsyncButtonPress OnAsyncButtonPress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _AsyncButtonPress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _AsyncButtonPress -= value; }
		}


		/// <summary>
		/// Despite its name, this event adds to _AsyncDriverTagEvent, which RaiseAsyncReadBlocks
		/// fires.
		/// </summary>
		internal event AsyncDriverTagEvent OnAsyncReadBlocks
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _AsyncDriverTagEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _AsyncDriverTagEvent -= value; }
		
		}

		
		#endregion //of Async Control Event Handlers

		#region Aync Connection Event Management



		internal event DeviceEvent OnConnectFailed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _ConnectFailed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _ConnectFailed -= value; }
		}
	
		#endregion //of Async Connection Event Management
		#endregion //of Asynchronous Event Handler Methods


		private static InvokeForm m_instance = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
		}

		/// <summary>
		/// Creates the form, hidden and with an empty title, on the first call and returns that
		/// same instance on every later call.
		/// </summary>
		public static InvokeForm GetInstance()
		{
			if (m_instance == null)
			{
				m_instance = new InvokeForm();
				m_instance.Text = "";
				m_instance.Hide();
			}
			return m_instance;
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
				
			base.Dispose( disposing );
		}

		/// <summary>
		/// sender and e are ignored; subscribers are called with no arguments.
		/// </summary>
		public void RaiseAsyncReadBlock(object sender, EventArgs e) 
		{
			if (this._AsyncReadBlock != null)
			{
				_AsyncReadBlock();
			}
		}

		public void RaiseAsyncWriteBlock(object sender, EventArgs e) 
		{
			if (this._AsyncWroteBlock != null)
			{
				_AsyncWroteBlock();
			}
		}

		public void RaiseAsyncTagid(object sender, EventArgs e) 
		{
			if (this._AsyncTagIdRead != null)
			{
				_AsyncTagIdRead();
			}
		}

		public void RaiseAsyncButtonPress(object sender, EventArgs e) 
		{
			if (this._AsyncButtonPress != null)
			{
				_AsyncButtonPress();
			}
		}
		public void RaiseAsyncReadBlocks(object sender, EventArgs e) 
		{
			if (this._AsyncDriverTagEvent != null)
			{
				_AsyncDriverTagEvent();
			}
		}
	
		/// <summary>
		/// Fires OnConnectFailed subscribers; nothing happens when there are none.
		/// </summary>
		public void RaiseConnectFailed(object sender, EventArgs e) 
		{
			if (this._ConnectFailed != null)
			{
				_ConnectFailed();
			}
		}

	}
}
