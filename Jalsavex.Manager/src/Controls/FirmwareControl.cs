/*
 * A user control that shows the connected device's firmware and hardware versions, loads a
 * firmware file, and writes that file's pages to the device. The Load handler takes the driver,
 * its management channel and the device info from the Registry, then binds the text boxes and the
 * progress bar to DeviceInfo and BootloaderData. The Update button starts a worker thread that
 * runs Bootload, which calls Go. Go checks versions, enters bootloader mode, synchronises, and
 * sends every page that is not clean. It then leaves bootloader mode and disconnects. The worker
 * thread changes the bound State and Progress values and control state through Invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Resources;
using System.Reflection;

using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.Manager.Data;

namespace Jalsavex.Manager.Controls
{
	/// <summary>
	/// Summary description for FirmwareControl.
	/// </summary>
	public class FirmwareControl : System.Windows.Forms.UserControl, IControl
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Stays null until the Load handler finds a Registry with a driver; Go and
		/// btnRetrieveVersion_Click talk to the device through it.
		/// </summary>
		private IDBlueNET						m_driver			= null;
		/// <summary>
		/// Set in the Load handler only when a driver exists; Go uses it for every bootloader read
		/// and write.
		/// </summary>
		private DeviceManagement				m_management		= null;
		/// <summary>
		/// Holds the parsed firmware and its pages, plus the State and Progress values; the
		/// progress bar is bound to Progress.
		/// </summary>
		private BootloaderData					m_bootloaderdata	= new BootloaderData();
		/// <summary>
		/// Replaced by the Registry's DeviceInfo in the Load handler before SetupDataBinding runs,
		/// so the version text boxes bind to that object.
		/// </summary>
		private DeviceInfo						m_deviceinfo		= DeviceInfo.Instance;

		//localisation
		private System.Resources.ResourceManager resources;
		
		//resposnes from device
		private const byte OK					= 0x21;
		/// <summary>
		/// Single-byte replies read by WaitForOk and by the reply switch in Go.
		/// </summary>
		private const byte BOOT_NOTIFY			= 0x3C;
		private const byte BOOT_ACK				= 0x3E;
		private const byte CHECKSUM_FAILED		= 0x40;
		private const byte VERIFY_FAILED		= 0x24;

		//failed response tolerance
		private const int MAX_ERRORS			= 4;


		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox txtHardwareVersion;
		private System.Windows.Forms.TextBox txtFirmwareVersion;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button btnRetrieveVersion;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button1;
		private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progressFirmware;
		private Registry m_registry;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtFileHardwareVersion;
		private System.Windows.Forms.TextBox txtFileFirmwareVersion;

		//
		// Public interface
		//
		
		public FirmwareControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Supplies the FW_ message texts for the confirmation and warning dialogs in Go and
			// button1_Click.
			resources = new System.Resources.ResourceManager("Jalsavex.Manager.Strings", Assembly.GetExecutingAssembly());
		}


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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnRetrieveVersion = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.txtHardwareVersion = new System.Windows.Forms.TextBox();
			this.txtFirmwareVersion = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.txtFileHardwareVersion = new System.Windows.Forms.TextBox();
			this.txtFileFirmwareVersion = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.progressFirmware = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(123)), ((System.Byte)(136)), ((System.Byte)(170)));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.btnRetrieveVersion);
			this.panel1.Controls.Add(this.label10);
			this.panel1.Controls.Add(this.label9);
			this.panel1.Controls.Add(this.txtHardwareVersion);
			this.panel1.Controls.Add(this.txtFirmwareVersion);
			this.panel1.Location = new System.Drawing.Point(100, 40);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(384, 80);
			this.panel1.TabIndex = 16;
			// 
			// btnRetrieveVersion
			// 
			this.btnRetrieveVersion.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnRetrieveVersion.Location = new System.Drawing.Point(216, 24);
			this.btnRetrieveVersion.Name = "btnRetrieveVersion";
			this.btnRetrieveVersion.Size = new System.Drawing.Size(160, 24);
			this.btnRetrieveVersion.TabIndex = 21;
			this.btnRetrieveVersion.Text = "Retrieve Version Information";
			this.btnRetrieveVersion.Click += new System.EventHandler(this.btnRetrieveVersion_Click);
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label10.ForeColor = System.Drawing.Color.White;
			this.label10.Location = new System.Drawing.Point(8, 40);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(104, 23);
			this.label10.TabIndex = 18;
			this.label10.Text = "Hardware Version";
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.White;
			this.label9.Location = new System.Drawing.Point(8, 16);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(104, 23);
			this.label9.TabIndex = 17;
			this.label9.Text = "Firmware Version";
			// 
			// txtHardwareVersion
			// 
			this.txtHardwareVersion.Location = new System.Drawing.Point(120, 40);
			this.txtHardwareVersion.Name = "txtHardwareVersion";
			this.txtHardwareVersion.ReadOnly = true;
			this.txtHardwareVersion.Size = new System.Drawing.Size(88, 20);
			this.txtHardwareVersion.TabIndex = 20;
			this.txtHardwareVersion.Text = "";
			// 
			// txtFirmwareVersion
			// 
			this.txtFirmwareVersion.Location = new System.Drawing.Point(120, 16);
			this.txtFirmwareVersion.Name = "txtFirmwareVersion";
			this.txtFirmwareVersion.ReadOnly = true;
			this.txtFirmwareVersion.Size = new System.Drawing.Size(88, 20);
			this.txtFirmwareVersion.TabIndex = 19;
			this.txtFirmwareVersion.Text = "";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(123)), ((System.Byte)(136)), ((System.Byte)(170)));
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.label4);
			this.panel2.Controls.Add(this.label5);
			this.panel2.Controls.Add(this.txtFileHardwareVersion);
			this.panel2.Controls.Add(this.txtFileFirmwareVersion);
			this.panel2.Controls.Add(this.btnBrowse);
			this.panel2.Controls.Add(this.button1);
			this.panel2.Controls.Add(this.progressFirmware);
			this.panel2.Location = new System.Drawing.Point(100, 184);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(384, 176);
			this.panel2.TabIndex = 17;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.ForeColor = System.Drawing.Color.White;
			this.label4.Location = new System.Drawing.Point(144, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 23);
			this.label4.TabIndex = 24;
			this.label4.Text = "Hardware Version";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.ForeColor = System.Drawing.Color.White;
			this.label5.Location = new System.Drawing.Point(144, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 23);
			this.label5.TabIndex = 23;
			this.label5.Text = "Firmware Version";
			// 
			// txtFileHardwareVersion
			// 
			this.txtFileHardwareVersion.Location = new System.Drawing.Point(256, 40);
			this.txtFileHardwareVersion.Name = "txtFileHardwareVersion";
			this.txtFileHardwareVersion.ReadOnly = true;
			this.txtFileHardwareVersion.Size = new System.Drawing.Size(88, 20);
			this.txtFileHardwareVersion.TabIndex = 26;
			this.txtFileHardwareVersion.Text = "";
			// 
			// txtFileFirmwareVersion
			// 
			this.txtFileFirmwareVersion.Location = new System.Drawing.Point(256, 16);
			this.txtFileFirmwareVersion.Name = "txtFileFirmwareVersion";
			this.txtFileFirmwareVersion.ReadOnly = true;
			this.txtFileFirmwareVersion.Size = new System.Drawing.Size(88, 20);
			this.txtFileFirmwareVersion.TabIndex = 25;
			this.txtFileFirmwareVersion.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnBrowse.Location = new System.Drawing.Point(16, 24);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(96, 24);
			this.btnBrowse.TabIndex = 22;
			this.btnBrowse.Text = "Load from file...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.button1.Location = new System.Drawing.Point(160, 96);
			this.button1.Name = "button1";
			this.button1.TabIndex = 20;
			this.button1.Text = "Update";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// progressFirmware
			// 
			appearance1.BackColor = System.Drawing.Color.Gray;
			appearance1.BackColor2 = System.Drawing.Color.Gray;
			appearance1.BackColorDisabled = System.Drawing.Color.Gray;
			appearance1.BackColorDisabled2 = System.Drawing.Color.Gray;
			appearance1.ForeColor = System.Drawing.Color.White;
			appearance1.ForeColorDisabled = System.Drawing.Color.White;
			this.progressFirmware.Appearance = appearance1;
			appearance2.BackColor = System.Drawing.Color.Blue;
			appearance2.BackColorDisabled = System.Drawing.Color.Blue;
			appearance2.BorderColor = System.Drawing.Color.White;
			appearance2.ForeColor = System.Drawing.Color.White;
			this.progressFirmware.FillAppearance = appearance2;
			this.progressFirmware.Location = new System.Drawing.Point(16, 128);
			this.progressFirmware.Name = "progressFirmware";
			this.progressFirmware.Size = new System.Drawing.Size(344, 23);
			this.progressFirmware.SupportThemes = false;
			this.progressFirmware.TabIndex = 21;
			this.progressFirmware.Text = "[Formatted]";
			this.progressFirmware.Value = 50;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(100, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 23);
			this.label1.TabIndex = 18;
			this.label1.Text = "Device Version";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.White;
			this.label3.Location = new System.Drawing.Point(100, 160);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(136, 23);
			this.label3.TabIndex = 19;
			this.label3.Text = "Firmware File";
			// 
			// FirmwareControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "FirmwareControl";
			this.Size = new System.Drawing.Size(584, 400);
			this.Load += new System.EventHandler(this.FirmwareControl_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event handlers

		/// <summary>
		/// Parses the chosen file into m_bootloaderdata and shows its versions. The catch handles
		/// any parse failure, so the dialog is always disposed at the end.
		/// </summary>
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			bool error = false;

			//select bootloader file
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.RestoreDirectory	= true;
			dlg.Filter				= "IDBlue Firmware files (*.ibf)|*.ibf";
			dlg.FilterIndex			= 0;

			//open dialog
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				MasterProgressForm form = MasterProgressForm.Instance;
				
				form.Show();
				form.PrintMsg("Loading firmware data... ");

				//parse firmware file and extract device data
				try
				{
					// If this throws, the two file-version boxes keep their previous text and the
					// error text is shown in a MessageForm.
					m_bootloaderdata.LoadFromFile(dlg.FileName);
					form.PrintHeader("success\r\n");

					//display loaded firmware version info
					txtFileFirmwareVersion.Text =	m_bootloaderdata.Firmware.Version.ToString();

					txtFileHardwareVersion.Text =	Convert.ToString(m_bootloaderdata.Firmware.HardwareVersion);
				}
				catch(Exception x)
				{
					form.PrintError("failed\r\n");
					error = true;
					new MessageForm(this,x.Message).ShowDialog();
				}

				// The error flag is passed on so the progress form can close differently after a
				// failure.
				form.Hide(error);
			}

			dlg.Dispose();
		}

		#endregion

		//
		// Bootload
		//
		private void	SetEnterState	()
		{
			// Go calls this once before sending the start sequence, and again when a page reply is
			// BOOT_NOTIFY.
			m_bootloaderdata.State = BootloaderState.Bootloading;
		}

		private void	SetExitState	()
		{
			m_bootloaderdata.State = BootloaderState.Idle;
		}

		/// <summary>
		/// The flush drops unread bytes, so the replies that Synch reads come after this fixed
		/// four-byte start sequence.
		/// </summary>
		private void	SendStart	()
		{
			m_management.Flush();
			m_management.Write(new byte[]{48,0,0,48});
		}

		/// <summary>
		/// A BOOT_NOTIFY reply gets a BOOT_ACK, and the loop keeps waiting for OK. Example: three
		/// empty reads and then OK return true; four empty reads return false.
		/// </summary>
		private bool	WaitForOk	()
		{
			//wait for device to respond
			bool	isready				= false;
			byte[]	buffer				= new byte[] {0};
			int		count				= 0;
			int		bytesread			= 0;
			int		maxerrors			= 4;

			// This returns after an OK or after four errors: a read or write that throws, or a read
			// that gets nothing, as a page's missing reply counts in Go. It never throws, and it
			// returns whether the device answered.
			while(!isready && (count < maxerrors))
			{
				bytesread = 0;

				try
				{	bytesread = m_management.Read(buffer,1);
					if(bytesread == 0)
						count++;
				}
				catch(Exception)
				{	count++;
				}
				//reply from sysl
				if(bytesread > 0)
				{
					//starting to boot notify, respond with ack
					if(buffer[0] == BOOT_NOTIFY)
					{
						try
						{	m_management.Write(new byte[] {BOOT_ACK});
						}
						catch(Exception)
						{	count++;
						}
					}
					//device ready
					if(buffer[0] == OK)
					{
						isready = true;
					}
				}
			}
			// Flushes after the loop, so no byte left over from the handshake is taken as the
			// first page's reply.
			m_management.Flush();
			return isready;
		}

		/// <summary>
		/// Sets the Synchronizing state before blocking in WaitForOk. Go calls this at the start of
		/// every pass.
		/// </summary>
		private bool	Synch ()
		{
			m_bootloaderdata.State = BootloaderState.Synchronizing;
			return WaitForOk();
		}

		private void	SetProgress	(int progress)
		{
			// Go runs on a worker thread, and the bar bound to the progress may only change on
			// the control's own thread.
			Invoke(new MethodInvoker(delegate { m_bootloaderdata.Progress = progress; }));
		}

		/// <summary>
		/// Runs on the worker thread. Every failure is thrown as an Exception whose message
		/// Bootload shows. A loaded firmware file and a non-null m_management are required.
		/// </summary>
		public void		Go	()
		{
			//indicates that we're done
			bool				done			= false;
			//indicates that boot loader mode is on
			bool				bootmode		= false;
			//error counter
			int					numerrors		= 0;
			int					maxerrors		= 4;
			//current page index
			int					iPage			= 0;
			//arrays of bootloader pages
			BootloaderPage[]	pages			= null;
			//buffer for sysl responses
			byte[]				buffer			= new byte[] {0};

			//sanity checks
			if(m_bootloaderdata.Firmware == null)
			{
				throw new Exception("Please load a firmware file.");
			}

			//check firmware rev
			IDBlueStatus deviceversion = new IDBlueStatus();
			// If the status cannot be read, the user may still go on by answering Yes.
			if(m_driver.GetStatus(out deviceversion) ==	ErrorCode.Success)
			{
				// The file's major.minor.build is compared with the device's version.
				if(m_bootloaderdata.Firmware.Version < deviceversion.FirmwareVersion)
				{
					string msg		= resources.GetString("FW_OLDER");
					DialogResult ret= MessageBox.Show(msg,"Newer Firmware on Device",MessageBoxButtons.YesNo,MessageBoxIcon.Warning);

					if(ret == DialogResult.No)
					{
						throw new Exception("Firmware file contains older firmware version");
					}
				}
				// Any difference in hardware version asks the user; Yes continues the update
				// anyway.
				if(m_bootloaderdata.Firmware.HardwareVersion != deviceversion.HardwareVersion)
				{
					string msg		= resources.GetString("FW_COMPAT");
					DialogResult ret= MessageBox.Show(msg,"Possible Version Mismatch",MessageBoxButtons.YesNo,MessageBoxIcon.Warning);

					if(ret == DialogResult.No)
					{
						throw new Exception("Firmware file contains incompatible hardware version");
					}
				}
			}
			else
			{
				string msg		= resources.GetString("FW_DEVINFO");
				DialogResult ret= MessageBox.Show(msg,"No Device Information",MessageBoxButtons.YesNo,MessageBoxIcon.Warning);

				if(ret == DialogResult.No)
				{
					throw new Exception("Could not read device version information.");
				}
			}

			//turn on bootloader mode
			if(m_management.EnterBootloaderMode() == ErrorCode.Success)
			{
				pages	= m_bootloaderdata.Pages;
					
				SetEnterState();
				SendStart();

				//start update routine
				//every pass represents one run through all pages
				while (!done)
				{	
					// Repaints the control on its own thread at the start of each pass.
					Invoke(new MethodInvoker(Update));

					//set default values
					bootmode		= false;

					//send synch command to device, wait for ack
					if(!Synch())
					{
						SetExitState();
						m_management.LeaveBootloaderMode();
						throw new Exception("The device did not answer.");
					}

					numerrors		= 0;
					SetProgress(0);

					//set defaults for new round
					iPage			= 0;
					numerrors		= 0;

					//find highest page to be updated
					int uppermost = 0;
					for (int i=0; i < pages.Length; i++)
					{
						if(!pages[i].Clean && i > uppermost)
							uppermost = i;
					}

					//load pages one by one
					//first pass starts at iPage = 0
					//this is incremented after each successful run
					//on error, iPage is decremented and retried
					//max. retries are defined in maxerrors
					while(iPage <= uppermost && numerrors < maxerrors && !bootmode)
					{	
						// Example: iPage 3 with uppermost 6 gives 50. An uppermost of 0 gives 0,
						// which avoids dividing by zero.
						SetProgress(uppermost > 0 ? (int)((float)iPage/(float)uppermost * 100.0f) : 0);

						//skip if page is clean
						if(!pages[iPage].Clean)
						{
							//clean buffer
							m_management.Flush();

							//start address, two byte value
							uint addr			= pages[iPage].StartAddress;
							//start address byte array
							byte[] addrarray	= new byte[]
							{
								(byte) ((addr & 0xFF00) >> 8),
								(byte) (addr & 0xFF)
							};
	
							//send start address
							m_management.Write(addrarray);
							Thread.Sleep(100);

							//send data
							m_management.Write(pages[iPage].Data);
							Thread.Sleep(100);

							//and checksum
							m_management.Write(new byte[] {pages[iPage].Checksum});
							Thread.Sleep(100);

							// Cleared so that a timeout or a failed read matches no case in the
							// switch below, and the page is not advanced.
							buffer[0] = 0;

							try
							{
								//wait until data is available
								//up to 250 ms (5ms * 50 iterations)

								const int MAX_WAIT = 50;
								const int TIME_WAIT = 5; //in ms

								int waitcount = 0;

								// Polls up to 50 times at 5 ms. The timeout exception is caught
								// below and counts as one error.
								while(m_management.BytesAvailable < 1)
								{
									if(waitcount++ >= MAX_WAIT)
										throw new Exception("Timed out waiting for data.");
									Thread.Sleep(TIME_WAIT);
								}

								//receive response
								m_management.Read(buffer,1);
								Thread.Sleep(100);

							}
							catch(Exception)
							{
								numerrors++;
							}
							finally
							{
								// The finally block also runs after a caught exception. Any reply
								// other than OK leaves iPage unchanged, so the same page is sent
								// again. numerrors counts for the whole pass, so four failures on
								// any pages end it.
								switch(buffer[0])
								{
									//32 bytes arrived inexact
									case VERIFY_FAILED:
										numerrors++;
										break;

									//checksum error
									case CHECKSUM_FAILED:
										numerrors++;
										break;
					
									//transmission was successful, mark as complete
									case OK:
										iPage++;
										break;

									//starting to boot notify, do synch
									case BOOT_NOTIFY:
										// The device restarted its boot sequence mid-pass. The
										// flag ends this pass, and the outer loop runs another
										// full pass, with a fresh Synch, instead of finishing.
										SetEnterState();
										bootmode = true;
										break;
								}

								//clean buffers
								m_management.Flush();
							}
					
						}
						else
						{
							// Clean pages are counted as done without being sent.
							iPage++;
						}
					}

					//if we had too many errors
					//throw exception
					if(numerrors >= maxerrors)
					{
						SetProgress(0);
						SetExitState();
						m_management.LeaveBootloaderMode();
						throw new Exception("Too many errors occured during update process");
					}
				
					//if we're supposed to switch to bootloader mode, don't reset the device
					//and leave bootloader mode here
					//otherwise, we're done
					if(!bootmode)
					{
						done = true;
						//write end address
						m_management.Write(new byte[] {0xFF, 0xFF});
						m_management.Flush();
						SetProgress(100);
					}
					else
						done = false;
				
				}
			}
			else
			{
				throw new Exception("Could not switch the device to bootloader mode.");
			}

			// After success the device is powered down and the Registry connection is dropped, so
			// it must be connected again before further use.
			SetExitState();
			m_management.LeaveBootloaderMode();
			m_driver.PowerDown();
			m_registry.Disconnect();
		}

		private void SetupDataBinding()
		{
			// Through this binding, SetProgress moves the bar by setting Progress on
			// m_bootloaderdata.
			progressFirmware.DataBindings.Add(new Binding("Value",m_bootloaderdata,"Progress"));
			txtFirmwareVersion.DataBindings.Add(new Binding("Text",m_deviceinfo,"FirmwareVersion"));
			txtHardwareVersion.DataBindings.Add(new Binding("Text",m_deviceinfo,"HardwareVersion"));
		}

		private void FirmwareControl_Load(object sender, System.EventArgs e)
		{
			// In the designer no Registry is read. If the Registry or driver is missing, m_driver
			// or m_management stays null.
			if (!DesignMode)
			{
				m_registry = Registry.GetInstance();

				if (m_registry != null)
				{
					m_driver = m_registry.IDBlueDriver;

					if (m_driver != null)
					{
						m_management = m_driver.Management;
					}
					m_deviceinfo = m_registry.DeviceInfo;
				}
				
				SetupDataBinding();
			}
		}

		/// <summary>
		/// Worker-thread entry point. After success it waits 400 ms before the finally block
		/// re-enables the controls.
		/// </summary>
		private void Bootload()
		{
			try
			{
				Go();
				Thread.Sleep(400);
			}
			catch (Exception ex)
			{
				// The MessageForm is shown on the control's thread, also for the exceptions thrown
				// when the user answers No in Go.
				Invoke(new MethodInvoker(delegate { new MessageForm(this, "Error: " + ex.Message).ShowDialog(); }));
			}
			finally
			{
				// Controls are re-enabled even when the update fails, because Bootload is the only
				// place that undoes the disable done in button1_Click. Bootload runs on a worker
				// thread, so the button is changed on the control's own thread.
				m_registry.EnableControls = true;
				Invoke(new MethodInvoker(delegate { button1.Enabled = true; }));
			}
		}

		/// <summary>
		/// Only a Yes starts the update. Controls are disabled before the thread starts. A new
		/// Thread is a foreground thread by default, so it keeps the process alive until Bootload
		/// returns.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			//confirm intention
			string msg		= resources.GetString("FW_CONFIRM");
			DialogResult ret= MessageBox.Show(msg,"Update Firmware Confirmation",MessageBoxButtons.YesNo,MessageBoxIcon.Warning);

			if(ret != DialogResult.Yes)
				return;

			m_registry.EnableControls = false;
			ThreadStart th = new ThreadStart(Bootload);
			Thread t = new Thread(th);
			t.Start();
		}

		/// <summary>
		/// Runs on the UI thread and blocks it during GetStatus. Example: firmware 2.1.7 is stored
		/// as "2.1.7". With no driver, only the control enable flag is toggled.
		/// </summary>
		private void btnRetrieveVersion_Click(object sender, System.EventArgs e)
		{
			m_registry.EnableControls = false;
			if (m_driver != null)
			{
				bool error = false;
				IDBlueStatus status = new IDBlueStatus();
				MasterProgressForm form = MasterProgressForm.Instance;

				form.Show();
				form.PrintMsg("Reading device version... ");
				if(m_driver.GetStatus(out status) ==	ErrorCode.Success)
				{
					m_deviceinfo.FirmwareVersion = Convert.ToString(status.FirmwareVersion.Major) + "." +
						Convert.ToString(status.FirmwareVersion.Minor) + "." +
						status.FirmwareVersion.Build.ToString();
					m_deviceinfo.HardwareVersion = Convert.ToString(status.HardwareVersion);
					form.PrintHeader("success.\r\n");
				}
				else
				{
					form.PrintError("failed.\r\n");
					error = true;
				}

				form.Hide(error);
			}
			m_registry.EnableControls = true;
		}
		/// <summary>
		/// IControl-style hook; this control has nothing to release.
		/// </summary>
		public void Cleanup()
		{

		}

		#region IControl Members

		/// <summary>
		/// Entering and leaving this control needs no work.
		/// </summary>
		public void OnEnter()
		{
		}

		public void OnExit()
		{
		}

		#endregion
	}
}
