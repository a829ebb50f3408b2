/*
 * Shows one shared progress window, centered over the main form, where callers append plain, blue
 * or red text while long work runs. Instance creates the window on first use and sets
 * IsCancellable back to false on every access. A caller therefore takes Instance, sets
 * IsCancellable, calls Show, prints messages, and ends with Hide. Hide(true) keeps the window open
 * and starts a 5-second timer that hides it; calling Show again stops that timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalsavex.Manager.Controls
{
	public class MasterProgressForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created on the first Instance access and reused after that; the constructor is
		/// protected, so Instance is the way to get the form.
		/// </summary>
		private static MasterProgressForm m_instance = null;
        /// <summary>
        /// Static and shared by the one form: Show uses it to choose the window height, and the
        /// Close button uses it to decide whether to raise ActionCancelled.
        /// </summary>
        private static bool m_IsCancellable = false;
        private Control m_parent = null;

        #region Windows Designer generated code
		
        private System.Windows.Forms.RichTextBox txtUpdateInfo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.txtUpdateInfo = new System.Windows.Forms.RichTextBox();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtUpdateInfo
			// 
			this.txtUpdateInfo.BackColor = System.Drawing.Color.White;
			this.txtUpdateInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtUpdateInfo.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtUpdateInfo.Location = new System.Drawing.Point(8, 8);
			this.txtUpdateInfo.Name = "txtUpdateInfo";
			this.txtUpdateInfo.ReadOnly = true;
			this.txtUpdateInfo.Size = new System.Drawing.Size(264, 176);
			this.txtUpdateInfo.TabIndex = 0;
			this.txtUpdateInfo.Text = "";
			this.txtUpdateInfo.Leave += new System.EventHandler(this.txtUpdateInfo_Leave);
			// 
			// timer
			// 
            this.timer.Interval = 5000;
			this.timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(104, 200);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// MasterProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(158)), ((System.Byte)(169)), ((System.Byte)(199)));
			this.ClientSize = new System.Drawing.Size(280, 234);
			this.ControlBox = false;
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.txtUpdateInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MasterProgressForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Load += new System.EventHandler(this.UpdateProgressForm_Load);
			this.Leave += new System.EventHandler(this.UpdateProgressForm_Leave);
			this.ResumeLayout(false);

		}

		#endregion

		#region Singleton recipe

        public event System.EventHandler ActionCancelled;

        public bool IsCancellable
        {
            get
            {
                return m_IsCancellable;
            }
            set
            {
                m_IsCancellable = value;
            }
        }

		public static MasterProgressForm Instance
		{
			get
			{
				if (m_instance == null)
				{
					// Always create this progress form off the main form to avoid 
					// z-order issues with out main window being dimmed.
					m_instance = new MasterProgressForm(MainForm.Form);					
				}

                // Runs on every access, so IsCancellable must be set after getting Instance, not
                // before.
                m_IsCancellable = false;

				return m_instance;
			}
		}

		protected MasterProgressForm(Control parent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            m_parent = parent;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		
		#region Public Methods
		
		private void UpdateProgressForm_Load(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		public void PrintHeader(string msg)
		{
			// Restores the previous color afterwards, so text added later by PrintMsg does not
			// come out blue.
			Color color = txtUpdateInfo.SelectionColor;
			txtUpdateInfo.SelectionColor = Color.Blue;
			txtUpdateInfo.AppendText(msg);
			txtUpdateInfo.SelectionColor = color;

			UpdateDisplay();

			this.txtUpdateInfo.ScrollToCaret();
		}
		
		public void PrintError(string msg)
		{
			Color color = txtUpdateInfo.SelectionColor;
			txtUpdateInfo.SelectionColor = Color.Red;
			txtUpdateInfo.AppendText(msg);
			txtUpdateInfo.SelectionColor = color;

			UpdateDisplay();
		}
		
		public void PrintMsg(string msg)
		{
			txtUpdateInfo.AppendText(msg);			
			UpdateDisplay();
		}

		public void UpdateDisplay()
		{
			// Focus plus ScrollToCaret keeps the newest line in view; Update repaints at once, so
			// messages show even while the UI thread is busy with the work.
			this.txtUpdateInfo.Focus();
			this.txtUpdateInfo.ScrollToCaret();
			this.Update();
		}
		
		public void Clear()
		{
			txtUpdateInfo.Clear();			
		}
		public void Show()
		{
			Show(true);
		}
		
		public void Show(bool clear)
		{            
			// An error's hide timer still running must not hide the form shown again.
			timer.Stop();
			if (m_parent != null)
			{
                // position child form
                this.Height = m_IsCancellable ? 240 : 200;
                // Centers the window on the parent's top-level window; for example, X=100 and
                // Width=800 with a 280-wide form give x = 100 + 400 - 140 = 360.
                int x = m_parent.TopLevelControl.Bounds.X + m_parent.TopLevelControl.Width / 2 - this.Width / 2;
                int y = m_parent.TopLevelControl.Bounds.Y + m_parent.TopLevelControl.Height / 2 - this.Height / 2;

                this.SetBounds(x, y, this.Width, this.Height);

                this.Update();
            }

			if (clear == true)
			{
				this.Clear();
			}

			this.BringToFront();
			base.Show();
		}

		private void ResetTimer()
		{
			timer.Stop();
			timer.Start();
		}

		public void Hide(bool haderror)
		{
			if (haderror)
			{
				// Grows the window to 240 so the Close button is visible and the user can read the
				// error before the timer hides it.
				this.SetBounds(this.Left, this.Top, this.Width, 240);

				this.Refresh();

				this.timer.Start();
			}
			else
			{
				this.Hide();
			}
		}
		#endregion

		private void txtUpdateInfo_Leave(object sender, System.EventArgs e)
		{
			base.Activate();
			this.txtUpdateInfo.Focus();
		}

		private void UpdateProgressForm_Leave(object sender, System.EventArgs e)
		{
			base.Activate();
			this.txtUpdateInfo.Focus();
		}

		private void OnTimerTick(object sender, System.EventArgs e)
		{
			// Stopped first so the tick runs only once per Hide(true).
			this.timer.Stop();
			this.Hide();
		}

		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Button btnClose;

		private void btnClose_Click(object sender, System.EventArgs e)
		{
            // ActionCancelled is raised only when the form is cancellable; the form is hidden in
            // both cases.
            if (m_IsCancellable)
            {
                ActionCancelled(this, new EventArgs());                
            }

			this.Hide();
		}
	}
}
