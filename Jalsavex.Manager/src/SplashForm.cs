/*
 * Shows a splash form on its own background thread, which runs its own message loop, and lets
 * other threads close it. The static fields are shared between the caller's thread and the splash
 * thread and guarded by _splashLock. _closeRequested covers a close that arrives before the form
 * exists or has a window handle; ShowSplash or the Load handler then closes the form.
 * Showasyncsplash comes first and closeAsyncSplash after it. A new splash can start only once the
 * close has cleared the stored form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalsavex.Manager
{
	//singleton class to provide control over the splash screen form.

	public class SplashForm : System.Windows.Forms.Form
	{
		#region Members
		private static string statusText = null;
        private static SplashForm _splashForm = null;
        private static System.Threading.Thread _splashthread = null;
		/// <summary>
		/// While set, closeAsyncSplash does nothing and the Closing handler cancels any close.
		/// </summary>
		private static bool _showDialogBox = false;
		/// <summary>
		/// Set when a close cannot yet be posted to the form; cleared by whichever of ShowSplash or
		/// SplashForm_Load acts on it.
		/// </summary>
		private static bool _closeRequested = false;
		private static readonly object _splashLock = new object();

		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Timer timerLoad;
		private System.Windows.Forms.Label label1;

		public static string StatusText
		{
			get { return statusText; }
			set { statusText = value;}
		}

		public static System.Windows.Forms.Form FormRef
		{
			get 
			{
				return _splashForm;
			}
		}
        #endregion

		#region Constructor
		public SplashForm()
		{
			InitializeComponent();

			this.Opacity = 100;
			this.TopLevel = true;
			this.ShowInTaskbar = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
		}

		
		#endregion
		#region Static Methods
		/// <summary>
		/// Starts a splash thread only while no form is stored.
		/// </summary>
		public static void Showasyncsplash(int timeout, double fade, int fadertimerinterval)
		{
			if (_splashForm == null)
			{
				lock (_splashLock)
				{
					// Clears a leftover request so it cannot close the new splash.
					_closeRequested = false;
				}
				_splashthread = new System.Threading.Thread(new System.Threading.ThreadStart(SplashForm.ShowSplash));
				// A background thread does not keep the process alive if the splash is still open
				// at exit.
				_splashthread.IsBackground = true;
				// Windows Forms needs a single-threaded apartment thread to run a form.
				_splashthread.ApartmentState = System.Threading.ApartmentState.STA;
				_splashthread.Start();
			}
		}

		/// <summary>
		/// Closes the splash form on its own thread and releases the references to it.
		/// </summary>
		public static void closeAsyncSplash()
		{
            // Returns without closing while _showDialogBox is set.
            if (!_showDialogBox)
            {
                lock (_splashLock)
                {
                    // A form must be closed on its own thread, and BeginInvoke needs a window
                    // handle. Without one, the close is deferred through _closeRequested.
                    if (_splashForm != null && !_splashForm.IsDisposed && _splashForm.IsHandleCreated)
                        _splashForm.BeginInvoke(new System.EventHandler(_splashForm.CloseForm));
                    else if (_splashthread != null)
                        _closeRequested = true;

                    // Clearing the references lets a later Showasyncsplash start a fresh splash.
                    _splashthread = null;
                    _splashForm = null;
                }
            }
		}

		public void CloseForm(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Creates the splash form and runs it on the calling thread.
		/// </summary>
		public static void ShowSplash() 
		{
			// The form is built outside the lock; the close flag is checked under it, so a close
			// that already arrived disposes the form without ever showing it.
			SplashForm form = new SplashForm();
			lock (_splashLock)
			{
				if (_closeRequested)
				{
					_closeRequested = false;
					form.Dispose();
					return;
				}
				_splashForm = form;
			}

			// Blocks this thread in the form's message loop until the form closes.
			System.Windows.Forms.Application.Run(form);
		}

		private void SplashForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_showDialogBox)
				e.Cancel = true;
		}
		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplashForm));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.lblMessage = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.timerLoad = new System.Windows.Forms.Timer(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold, ((System.Drawing.GraphicsUnit)(3)), ((System.Byte)(0)));
			this.lblMessage.ForeColor = System.Drawing.Color.White;
			this.lblMessage.Location = new System.Drawing.Point(128, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(200, 23);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "Loading ...";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, ((System.Drawing.GraphicsUnit)(3)), ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Location = new System.Drawing.Point(128, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 23);
			this.label2.TabIndex = 4;
			this.label2.Text = "Version 2.4 (Build 1637)";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(-32, 0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(152, 56);
			this.pictureBox2.TabIndex = 19;
			this.pictureBox2.TabStop = false;
			// 
			// timerLoad
			// 
			this.timerLoad.Interval = 10;
			this.timerLoad.Tick += new System.EventHandler(this.timerLoad_Tick);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Century Gothic", 9F, System.Drawing.FontStyle.Bold, ((System.Drawing.GraphicsUnit)(3)), ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(48, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 23);
			this.label1.TabIndex = 20;
			this.label1.Text = "(c)2004-2006 Jalsavex Innovations Inc.";
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(158)), ((System.Byte)(169)), ((System.Byte)(199)));
			this.ClientSize = new System.Drawing.Size(336, 112);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SplashForm";
			this.Text = "IDBlue Manager";
			this.Load += new System.EventHandler(this.SplashForm_Load);
			this.ResumeLayout(false);

		}
		#endregion
		private int tickCount = 0;
		private int totalCount = 0;
		private bool _isErr = false;
		/// <summary>
		/// Handles a close requested after the form was stored but before its handle existed;
		/// posting it lets loading finish before CloseForm runs.
		/// </summary>
		private void SplashForm_Load(object sender, System.EventArgs e)
		{
			lock (_splashLock)
			{
				if (_closeRequested)
				{
					_closeRequested = false;
					this.BeginInvoke(new System.EventHandler(this.CloseForm));
				}
			}
		}

		/// <summary>
		/// At a 500 ms interval, totalCount passes 30 on the 31st tick, about 15.5 seconds in, and
		/// the form closes itself. _isErr keeps that from happening twice.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			switch (tickCount)
			{
				case 0:
				default:
					this.lblMessage.Text = "Loading.";
					break;
				case 1:
					this.lblMessage.Text = "Loading..";
					break;
				case 2:
					this.lblMessage.Text = "Loading...";
					break;
			}
			tickCount++;
			totalCount++;
			if (totalCount > 30 && this._isErr == false)
			{
				this._isErr = true;
				this.timer1.Enabled = false;
				this.Close();
			}
		}

		private void timerLoad_Tick(object sender, System.EventArgs e)
		{
		}

		
        
	}
}
