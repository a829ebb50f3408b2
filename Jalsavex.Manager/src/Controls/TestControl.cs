/*
 * Pairs a picture with an RFID tag by storing a 4-byte asset ID and two 16-byte text fields in
 * fixed tag blocks, then showing the matching image and fields when a tag is read again. On load
 * it restores title and field labels from an XML settings file, binds the labels to those
 * settings, subscribes to the driver's asynchronous button-press and block-read events, and builds
 * the asset list from the image folder. A reader button press is acted on only while the control
 * has focus: normally it reads the tag into the form, but after Write has set m_write it writes
 * the current asset ID and fields to the tag last read. Cleanup saves the settings back to the
 * same XML file.
 */
namespace Jalsavex.Manager.Controls
{
	using System;
	using System.Drawing;
	using System.Text;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Serialization;
	using System.IO;
	using Jalsavex.IDBlue;
	using Jalsavex.IDBlue.Lowlevel;
	using Jalsavex.Manager.Data;

	/// <summary>
	/// This class provides all of the controls for the Asset Management Demo, which associates an image with a tag.
	/// </summary>
	public class TestControl : System.Windows.Forms.UserControl, IControl
	{
		/// <summary>
		/// Starting block numbers on the tag. With 4-byte blocks the ID fills block 1, the first
		/// field blocks 2–5 and the second field blocks 6–9, so changing an index or a length below
		/// can make the areas overlap.
		/// </summary>
		private const int BLOCK_INDEX_ID = 1;
		private const int BLOCK_INDEX_FIELD1 = 2;
		private const int BLOCK_INDEX_FIELD2 = 6;

        /// <summary>
        /// Byte lengths of the three areas. HandleReadBlocks expects them back-to-back in this
        /// order, and ReadData divides each by the tag's bytes per block to get a block count.
        /// </summary>
        private const int BYTE_LENGTH_ID = 4;
		private const int BYTE_LENGTH_FIELD1 = 16;
		private const int BYTE_LENGTH_FIELD2 = 16;

		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Button btnChangeImage;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnWriteDemo;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblFirstField;
		private System.Windows.Forms.Label lblSecondField;
		private System.Windows.Forms.Button btnProperties;
        private System.Windows.Forms.TextBox txtField1;
        private System.Windows.Forms.TextBox txtField2;
        private System.Windows.Forms.TextBox txtTagId;
        private System.Windows.Forms.Label label1;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Obtained from Registry.GetInstance in Load; used for connection state and to disable the
		/// host's controls while a tag operation runs.
		/// </summary>
		private Registry		m_registry = null;
        private IDBlueNET       m_driver = null;
        private DeviceManagement m_management = null;

		private DemoSettings m_demosettings = new DemoSettings();
		
		/// <summary>
		/// Rebuilt by LoadAssets. Lookups first call Contains with an Asset built from just an ID,
		/// then scan for the entry whose ID matches.
		/// </summary>
		private ArrayList m_assetlist = new ArrayList();
		
		/// <summary>
		/// The asset currently shown; Write refuses to start while it is null.
		/// </summary>
		private Asset m_asset = null;
        /// <summary>
        /// Set by OnEnter and cleared by OnExit; both asynchronous driver handlers return at once
        /// while it is false.
        /// </summary>
        private bool m_focus = false;

		private bool	_write = false;
		/// <summary>
		/// Chooses what the next reader button press does: true writes, false reads. Set by the
		/// Write button and cleared by WriteData or by cancelling the wait dialog.
		/// </summary>
		private bool	m_write 
		{ 
			get{ return _write; }
			set{ _write = value; }
		}

		private byte[] anyTagId = new byte[8];
		
		/// <summary>
		/// Tag ID taken from GetTagInfo in ReadData; every block read and write in ReadData and
		/// WriteData targets it, so a write goes to the tag that was last read.
		/// </summary>
		private byte[] lastTagId = new byte[8];

        /// <summary>
        /// Characters stripped from the end of decoded fields; WriteData pads fields with spaces,
        /// which this removes on the next read.
        /// </summary>
        private char[] trimChars = new char[]{'\r','\n',' ','\t'};
        /// <summary>
        /// Modal dialog shown while a write is armed; WriteData closes it by setting its
        /// DialogResult.
        /// </summary>
        private WriteWaitForm m_writeform;

        private RfidProtocolControl rfidProtocolControl1;
	
		/// <summary>
		/// Create an instance of the TestControl.
		/// </summary>
		public TestControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblFirstField = new System.Windows.Forms.Label();
			this.lblSecondField = new System.Windows.Forms.Label();
			this.txtField1 = new System.Windows.Forms.TextBox();
			this.txtField2 = new System.Windows.Forms.TextBox();
			this.btnClear = new System.Windows.Forms.Button();
			this.btnChangeImage = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnWriteDemo = new System.Windows.Forms.Button();
			this.btnProperties = new System.Windows.Forms.Button();
			this.txtTagId = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.rfidProtocolControl1 = new RfidProtocolControl();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(16, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(216, 56);
			this.lblTitle.TabIndex = 3;
			this.lblTitle.Text = "Asset Management Demo";
			// 
			// lblFirstField
			// 
			this.lblFirstField.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblFirstField.ForeColor = System.Drawing.Color.White;
			this.lblFirstField.Location = new System.Drawing.Point(288, 168);
			this.lblFirstField.Name = "lblFirstField";
			this.lblFirstField.Size = new System.Drawing.Size(128, 23);
			this.lblFirstField.TabIndex = 10;
			this.lblFirstField.Text = "Type";
			// 
			// lblSecondField
			// 
			this.lblSecondField.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSecondField.ForeColor = System.Drawing.Color.White;
			this.lblSecondField.Location = new System.Drawing.Point(288, 216);
			this.lblSecondField.Name = "lblSecondField";
			this.lblSecondField.Size = new System.Drawing.Size(128, 23);
			this.lblSecondField.TabIndex = 12;
			this.lblSecondField.Text = "Department";
			// 
			// txtField1
			// 
			this.txtField1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtField1.Location = new System.Drawing.Point(416, 168);
			this.txtField1.MaxLength = 16;
			this.txtField1.Name = "txtField1";
			this.txtField1.Size = new System.Drawing.Size(152, 21);
			this.txtField1.TabIndex = 13;
			this.txtField1.Text = "";
			// 
			// txtField2
			// 
			this.txtField2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtField2.Location = new System.Drawing.Point(416, 216);
			this.txtField2.MaxLength = 16;
			this.txtField2.Name = "txtField2";
			this.txtField2.Size = new System.Drawing.Size(152, 21);
			this.txtField2.TabIndex = 15;
			this.txtField2.Text = "";
			// 
			// btnClear
			// 
			this.btnClear.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnClear.Location = new System.Drawing.Point(308, 360);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(88, 23);
			this.btnClear.TabIndex = 16;
			this.btnClear.Text = "Clear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnChangeImage
			// 
			this.btnChangeImage.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnChangeImage.Location = new System.Drawing.Point(56, 248);
			this.btnChangeImage.Name = "btnChangeImage";
			this.btnChangeImage.Size = new System.Drawing.Size(96, 23);
			this.btnChangeImage.TabIndex = 17;
			this.btnChangeImage.Text = "Change Image...";
			this.btnChangeImage.Click += new System.EventHandler(this.btnChangeImage_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(120)), ((System.Byte)(135)), ((System.Byte)(176)));
			this.pictureBox1.Location = new System.Drawing.Point(32, 80);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(160, 160);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 22;
			this.pictureBox1.TabStop = false;
			// 
			// btnWriteDemo
			// 
			this.btnWriteDemo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnWriteDemo.Location = new System.Drawing.Point(188, 360);
			this.btnWriteDemo.Name = "btnWriteDemo";
			this.btnWriteDemo.Size = new System.Drawing.Size(88, 23);
			this.btnWriteDemo.TabIndex = 23;
			this.btnWriteDemo.Text = "Write";
			this.btnWriteDemo.Click += new System.EventHandler(this.btnWriteDemo_Click);
			// 
			// btnProperties
			// 
			this.btnProperties.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
			this.btnProperties.Location = new System.Drawing.Point(400, 40);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(168, 23);
			this.btnProperties.TabIndex = 24;
			this.btnProperties.Text = "Customize Demo Settings...";
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// txtTagId
			// 
			this.txtTagId.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtTagId.Location = new System.Drawing.Point(416, 120);
			this.txtTagId.MaxLength = 16;
			this.txtTagId.Name = "txtTagId";
			this.txtTagId.ReadOnly = true;
			this.txtTagId.Size = new System.Drawing.Size(152, 21);
			this.txtTagId.TabIndex = 26;
			this.txtTagId.Text = "";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(288, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 23);
			this.label1.TabIndex = 25;
			this.label1.Text = "Tag Id";
			// 
			// rfidProtocolControl1
			// 
			this.rfidProtocolControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
			this.rfidProtocolControl1.Location = new System.Drawing.Point(280, 72);
			this.rfidProtocolControl1.Name = "rfidProtocolControl1";
			this.rfidProtocolControl1.Size = new System.Drawing.Size(296, 40);
			this.rfidProtocolControl1.TabIndex = 47;
			// 
			// TestControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
			this.Controls.Add(this.rfidProtocolControl1);
			this.Controls.Add(this.txtTagId);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnWriteDemo);
			this.Controls.Add(this.btnChangeImage);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.txtField2);
			this.Controls.Add(this.txtField1);
			this.Controls.Add(this.lblSecondField);
			this.Controls.Add(this.lblFirstField);
			this.Name = "TestControl";
			this.Size = new System.Drawing.Size(584, 400);
			this.Load += new System.EventHandler(this.TestControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Store persistent application settings.
		/// </summary>
		public void Cleanup()
		{
			// Same path that TestControl_Load reads from.
			string filename = Registry.PersistentStorePath + "\\DemoSettings.xml";
			SaveDemoSettings(filename);
		}

		/// <summary>
		/// Pass notification to the control that it has been made visible.
		/// </summary>
		public void OnEnter()
		{
            this.m_focus = true;
            // m_driver stays null until Load has run, so button listening starts only after that
            // and only while the registry reports a connection.
            if (m_driver != null && m_registry.Connected)
                m_driver.BeginButtonPress();
        }

		/// <summary>
		/// Pass notification to the control that it has been made invisible.
		/// </summary>
		public void OnExit()
		{
            this.m_focus = false;
        }

		// serialization and file checking functions
		private void LoadDemoSettings(string filename)
		{
			XmlSerializer s = new XmlSerializer(typeof(DemoSettings));
			FileStream fs = new FileStream(filename, FileMode.Open);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTDs are rejected and no external resources are resolved while reading the settings
			// file; any exception reaches the caller, which falls back to defaults.
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;
			XmlReader reader = XmlReader.Create(fs, readerSettings);
			// Replaces the settings object, which is why Load calls this before SetupDataBinding
			// attaches bindings to m_demosettings.
			m_demosettings = (DemoSettings)s.Deserialize(reader);
			reader.Close();
			fs.Close();
		}

		private void SaveDemoSettings(string filename)
		{
			XmlSerializer s = new XmlSerializer(typeof(DemoSettings));
			// FileMode.Create truncates an existing file, so each save replaces the whole settings
			// document.
			FileStream fs = File.Open(filename, FileMode.Create);
			TextWriter tw = new StreamWriter(fs);
			s.Serialize(tw, m_demosettings);
			tw.Close();
			fs.Close();
		}

		// load assets from the image folder
		private void LoadAssets()
		{
			string filepath = Registry.ImagePath;

			m_assetlist.Clear();
			// Every file in the image folder is tried as an image; a file that Image.FromFile
			// cannot load is reported and then deleted from disk.
			string[] files = Directory.GetFiles(filepath, "*.*");
			int i = 0;
			foreach (string filename in files)
			{
				Image image = null;
				try
				{
					image = Image.FromFile(filename);
				}
				catch(Exception)
				{	
					new MessageForm(this, "Could not load demo image " + filename + ".").ShowDialog();
					File.Delete(filename);
				}

				if (image != null)
				{
					// The asset ID is the file name cut or padded to exactly four characters to
					// fit the 4-byte ID block, e.g. "Laptop.png" gives "Lapt" and "PC.jpg" gives
					// "PC" plus two spaces.
					string UIdFilepath = Path.GetFileNameWithoutExtension(filename);

					// adjust name here to match protocol
					if (UIdFilepath.Length > 4)
					{
						UIdFilepath = UIdFilepath.Substring(0, 4);
					}
					else if (UIdFilepath.Length < 4)
					{
						UIdFilepath = UIdFilepath.PadRight(4, ' ');
					}
				
					Asset asset = new Asset();
					asset.Image = image;		// store image
					asset.ID = UIdFilepath;
					// Files whose names share their first four characters produce the same ID;
					// whether a later one is added depends on how Asset defines equality.
					if ( !m_assetlist.Contains(asset) )
					{
						m_assetlist.Add(asset);
					}
					i++;
				}
			}
		}

		// setup bindings between data structures and user interface elements
		private void SetupDataBinding()
		{
			// Bindings point at the current m_demosettings instance. btnProperties_Click copies
			// edited values into that instance rather than replacing it, which keeps these
			// bindings attached.
			lblTitle.DataBindings.Add(new System.Windows.Forms.Binding("Text", m_demosettings, "DemoTitle"));

			lblFirstField.DataBindings.Add(new System.Windows.Forms.Binding("Text", m_demosettings, "FirstFieldName"));
			lblSecondField.DataBindings.Add(new System.Windows.Forms.Binding("Text", m_demosettings, "SecondFieldName"));
		}

		private void TestControl_Load(object sender, EventArgs e)
		{
			// don't do anything if running designer
			if (!DesignMode)
			{
				// check to see if a persistent settings store exists.  If so, load up the       
				// settings for this demo.
				string filename = Registry.PersistentStorePath + "\\DemoSettings.xml";
				// In design mode none of the registry, settings or driver setup runs, but the
				// bindings and asset loading below still do.
				m_registry = Registry.GetInstance();

				if (File.Exists(filename))
				{
					try
					{
						LoadDemoSettings(filename);
					}
					catch(Exception ex)
					{
						// A settings file that cannot be read is reported and replaced in memory
						// by defaults; the file itself is left as is until Cleanup overwrites it.
						MessageBox.Show("Could not load demo settings from disk\r\n" + ex.Message, "Error loading settings", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						m_demosettings = new DemoSettings();
					}
				}
				else
				{
					// if no persistent settings store (demo is being run for the first time)
					// create an initial default settings record
					m_demosettings = new DemoSettings();
				}

				// setup asynchronous button press event handler and read tag data
				if (m_driver == null)
				{
                    // The null check means the handlers are attached at most once even if Load is
                    // raised again.
                    m_driver = m_registry.IDBlueDriver;
                    m_management = m_driver.Management;
                    m_driver.OnAsyncButtonPress += new Jalsavex.IDBlue.ButtonPressed(this.m_driver_OnAsyncButtonPress);
                    m_driver.OnAsyncReadBlocks += new AsyncTagEvent(m_driver_OnAsyncReadBlocks);
				}
			}

			SetupDataBinding();

			// load assets from disk
			LoadAssets();
		}

        // customize settings button -- user can change the text on the title
        // and two entry fields
		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			DemoSettingsForm frm = new DemoSettingsForm();
			frm.Settings = m_demosettings;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				// Values are copied back only on OK, field by field, so cancelling leaves the
				// bound settings untouched.
				m_demosettings.DemoTitle = frm.Settings.DemoTitle;

				m_demosettings.FirstFieldName = frm.Settings.FirstFieldName;
				m_demosettings.SecondFieldName = frm.Settings.SecondFieldName;
			}
			frm.Dispose();
		}

		// set the asset to display
		private void SetAsset(Asset asset)
		{
			// A non-null asset changes only the picture and leaves the text fields to the caller;
			// null clears the picture and both fields. m_asset is updated in both cases.
			if (asset != null)
			{
				pictureBox1.Image = asset.Image;
			}
			else
			{
				pictureBox1.Image = null;
				txtField1.Text = string.Empty;
				txtField2.Text = string.Empty;
			}
			m_asset = asset;
		}

		// open the change image form
		private void btnChangeImage_Click(object sender, System.EventArgs e)
		{
			ChangeImageForm frm = new ChangeImageForm(m_assetlist);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				Asset asset = frm.SelectedAsset;
				
				// update image
				SetAsset(asset);
			}
			frm.Dispose();
		}

		private void btnWriteDemo_Click(object sender, System.EventArgs e)
		{
			// A tag ID is shown only after a tag has been read, so writing needs both a chosen
			// image and a prior read.
			if (m_asset == null || txtTagId.Text == string.Empty)
			{
				new MessageForm(this, "Please configure the tag before writing data.").ShowDialog();
				return;
			}

			// The write itself happens on the next reader button press, not here. WriteData closes
			// the dialog with OK, while Cancel disarms the pending write.
			m_write = true;

			m_writeform = new WriteWaitForm(this);
			if ( m_writeform.ShowDialog() == DialogResult.Cancel )
			{
				m_write = false;
			}

			if ( m_writeform != null )
				m_writeform.Dispose();
		}

		private void HandleReadBlocks()
		{
            // Uses data the driver collected for its asynchronous block read. The tag ID is shown
            // even when the data is too short for the fields below.
            string ids = m_driver.AsyncData.TagId;
            byte[] data = m_driver.AsyncData.data.Data;
			txtTagId.Text = ids;

            // Needs at least 4 + 16 + 16 = 36 bytes: ID at 0–3, first field at 4–19, second field
            // at 20–35.
            if (data == null || data.Length < (BYTE_LENGTH_ID + BYTE_LENGTH_FIELD1 + BYTE_LENGTH_FIELD2))
                return;

            string id = Encoding.ASCII.GetString(data, 0, BYTE_LENGTH_ID);
            string field1 = Encoding.ASCII.GetString(data, BYTE_LENGTH_ID, BYTE_LENGTH_FIELD1);
            string field2 = Encoding.ASCII.GetString(data, BYTE_LENGTH_ID + BYTE_LENGTH_FIELD1, BYTE_LENGTH_FIELD2);


            if (m_assetlist.Contains(new Asset(id, null)))
            {
                // find the asset that was stored for the given
                // id
                foreach (Asset asset in m_assetlist)
                {
                    if (asset.ID == id)
                    {
                        SetAsset(asset);
                        break;
                    }
                }

                // cut off trailing \0's at the end of the
                // fields (if any)
                txtField1.Text = field1.TrimEnd(trimChars);
                txtField2.Text = field2.TrimEnd(trimChars);
            }
            else
            {
				SetAsset(null);
				new MessageForm(this, "This tag has not been initialized.  Please choose an image, edit the tag fields, and click the \"Write\" button to configure this tag.").ShowDialog();
            }

		}
		/// <summary>
		/// read values from Tag Reader function.
		/// </summary>
		private void ReadData()
		{
			// assemble id string from blocks
			string idstr = string.Empty; //stores id

			// assemble field 1 string from blocks
			string field1 = string.Empty; //stores data 1

			// assemble field 2 string from blocks
			string field2 = string.Empty; //stores data 2
			// Default block size, used until GetTagInfo reports the tag's real one.
			int bytesperblock = 4;
			int blockstoread = 1;
			MasterProgressForm progform = MasterProgressForm.Instance;
			progform.Show();
			progform.PrintMsg("Reading tag data... ");
			bool error = false;
            
			// read tag info first to use for other calls
            TagInformation info = new TagInformation();
            // GetTagInfo is called without a tag ID, and the ID it returns becomes lastTagId for
            // the block reads below and for any later write.
            if ( !error && m_driver.GetTagInfo(out info) == ErrorCode.Success )
            {
                progform.PrintHeader("success.\r\n");

				this.lastTagId = info.TagId;
                bytesperblock = info.BytesPerBlock;
                int blocks = info.BlockCount;

				string s = string.Empty;
				foreach ( byte b in lastTagId )
				{
                    // Each byte becomes two upper-case hex digits, e.g. 0x0A gives "0A", so an
                    // 8-byte ID shows as 16 characters.
                    s += Convert.ToString(b, 16).ToUpper().PadLeft(2, '0');
				}
				txtTagId.Text = s;
            }
            else
            {
				error = true;
                progform.PrintError("failed.\r\n");
            }
				
			{
				// create blocks to store returned data
                ArrayList blocks = new ArrayList();
				// null tag id to read from any tag in reader
				byte[] nulltagid = new byte[8];
				progform.PrintMsg("Reading image info... ");
				// With 4-byte blocks this reads 1 block for the ID and 4 for each field; a block
				// larger than the area makes the division 0, which is raised to 1.
				blockstoread = BYTE_LENGTH_ID / bytesperblock;
				if ( blockstoread < 1 )
					blockstoread =  1;
				// Once error is set, each later step skips the driver call and reports "failed."
				// without touching the tag.
				if ( !error && m_driver.ReadBlocks(this.lastTagId, BLOCK_INDEX_ID, blockstoread, out blocks) == ErrorCode.Success )
				{
					foreach(Block block in blocks )
					{
						// Each block is decoded as ASCII and appended in the order returned.
						idstr +=  Encoding.ASCII.GetString(block.Data);
					}
					progform.PrintHeader("success. \r\n");
				}
				else
				{
					error = true;
					progform.PrintError("failed.\r\n");
				}

				progform.PrintMsg("Reading first field... ");
				field1 = string.Empty;
				blockstoread = BYTE_LENGTH_FIELD1 / bytesperblock;
				if ( blockstoread < 1 )
					blockstoread =  1;
				if ( !error && m_driver.ReadBlocks(this.lastTagId, BLOCK_INDEX_FIELD1, blockstoread, out blocks) == ErrorCode.Success )
				{
					foreach(Block block in blocks )
					{
						field1 +=  Encoding.ASCII.GetString(block.Data);
					}
					progform.PrintHeader("success.\r\n");
				}
				else
				{
					progform.PrintError("failed.\r\n");
					error = true;
				}

				progform.PrintMsg("Reading second field... ");
				field2 = string.Empty;
				blockstoread = BYTE_LENGTH_FIELD2 / bytesperblock;
				if ( blockstoread < 1 )
					blockstoread =  1;
				if ( !error && m_driver.ReadBlocks(this.lastTagId, BLOCK_INDEX_FIELD2, blockstoread, out blocks) == ErrorCode.Success )
				{
					foreach(Block block in blocks )
					{
						field2 +=  Encoding.ASCII.GetString(block.Data);
					}
					progform.PrintHeader("success.\r\n");
				}
				else
				{
					progform.PrintError("failed.\r\n");
					error = true;
				}

				if (!error) 
				{
					if (m_assetlist.Contains(new Asset(idstr, null)))
					{
						// find the asset that was stored for the given
						// id
						foreach (Asset asset in m_assetlist)
						{
							if (asset.ID == idstr)
							{
								SetAsset(asset);
								break;
							}
						}

						// cut off trailing \0's at the end of the
						// fields (if any)
						
						txtField1.Text = field1.TrimEnd(trimChars);
						txtField2.Text = field2.TrimEnd(trimChars);
						progform.PrintMsg("Done.\r\n");
					}
					else
					{
						// For an unknown ID, this branch hides the progress form and ends commands
						// itself before the modal message, then returns without reaching the
						// common cleanup below.
						SetAsset(null);
						progform.Hide();

						// let lower level cleanup any left over idle commands
						m_driver.EndCommands(error);

						new MessageForm(this, "This tag has not been initialized.  Please choose an image, edit the tag fields, and click the \"Write\" button to configure this tag.").ShowDialog();
						return ;
					}
				}
				else
				{
					progform.PrintMsg("Stopping.\r\n");
				}

				// let lower level cleanup any left over idle commands
				m_driver.EndCommands(error);
				progform.Hide(error);

			}
		}
	
	
		/// <summary>
		/// write values to Tag Reader function.
		/// </summary>
		private void WriteData()
		{
			// assemble id string from blocks
			string idstr = string.Empty; //stores id

			// assemble field 1 string from blocks
			string field1 = string.Empty;

			// assemble field 2 string from blocks
			string field2 = string.Empty;
			int bytesperblock = 4;

			bool error = false;

			// write image id to tag:
			MasterProgressForm progform = MasterProgressForm.Instance;
			progform.Show();

			// Setting DialogResult ends the modal ShowDialog in btnWriteDemo_Click with OK, so
			// m_write stays set until this method clears it.
			if ( m_writeform != null )
			{
				m_writeform.DialogResult = DialogResult.OK;
				m_writeform.Dispose();
			}

			// The same condition btnWriteDemo_Click checks, tested again before any tag command is
			// sent.
			if (m_asset == null || txtTagId.Text == string.Empty)
			{
				new MessageForm(this, "Please configure the tag before writing data.").ShowDialog();
			}
			else
			{
				progform.PrintMsg("Reading tag info... ");
				TagInformation info = new TagInformation();
				// Block size comes from the tag last read. If this fails, the value stays at 4,
				// the chunks are still built, but every write below is skipped.
				if ( !error && m_driver.GetTagInfo(this.lastTagId, out info) == ErrorCode.Success )
				{
					progform.PrintHeader("success.\r\n");

					bytesperblock = info.BytesPerBlock;
				}
				else
				{
					error = true;
					progform.PrintError("failed.\r\n");
				}

				idstr = string.Empty;
				if ( m_asset != null)
					idstr = m_asset.ID;
				// The 4-character asset ID becomes 4 ASCII bytes written as one block at
				// BLOCK_INDEX_ID.
				byte[] buffer = (new ASCIIEncoding()).GetBytes(idstr);
				Block ablock = new Block(buffer);

				ArrayList blocks = new ArrayList();
				
				// null tag id to write to any tag in reader
				byte[] nulltagid = new byte[8];
				progform.PrintMsg("Writing image info... ");
				if ( !error && m_driver.WriteBlock(this.lastTagId, BLOCK_INDEX_ID, ablock) == ErrorCode.Success )
				{
					progform.PrintHeader("success.\r\n");
				}
				else
				{
					error = true;
					progform.PrintError("failed.\r\n");
				}

				// now write "data 1" field:
				field1 = txtField1.Text.PadRight(16, ' ');
				field2 = txtField2.Text.PadRight(16, ' ');

				blocks.Clear();
				int k = 0;
				// Splits the padded field into block-sized chunks. With 4-byte blocks k steps
				// through 0, 4, 8 and 12, so "Laptop" padded becomes "Lapt", "op  " and two
				// all-space blocks for blocks 2–5; with 8-byte blocks it makes two chunks.
				while ( k < BYTE_LENGTH_FIELD1 )
				{
					string str = field1.Substring(k, bytesperblock);
					
					buffer = Encoding.ASCII.GetBytes(str);
					ablock = new Block(buffer);
					blocks.Add(ablock);

					k += bytesperblock;
				}

				progform.PrintMsg("Writing first field... ");
				if ( !error && m_driver.WriteBlocks(this.lastTagId, BLOCK_INDEX_FIELD1, blocks) == ErrorCode.Success )
				{
					progform.PrintHeader("success.\r\n");
				}
				else
				{
					error = true;
					progform.PrintError("failed.\r\n");
				}

				// now write the "data 2" field
				blocks.Clear();
				k = 0;
				while ( k < BYTE_LENGTH_FIELD2 )
				{

					string str = field2.Substring(k, bytesperblock);
					buffer = Encoding.ASCII.GetBytes(str);
					ablock = new Block(buffer);
					blocks.Add(ablock);

					k += bytesperblock;
				}
				progform.PrintMsg("Writing second field... ");
				if ( !error && m_driver.WriteBlocks(this.lastTagId, BLOCK_INDEX_FIELD2, blocks) == ErrorCode.Success )
				{
					progform.PrintHeader("success.\r\n");
				}
				else
				{
					error = true;
					progform.PrintError("failed.\r\n");
				}
			}

			// Cleared on every path through this method, so the next button press reads again.
			m_write = false;

			if (!error)
			{
				progform.PrintMsg("Done.\r\n");
			}
			else
			{
				progform.PrintMsg("Stopping.\r\n");
			}

			// let lower level cleanup any left over idle commands
			m_driver.EndCommands(error);

			progform.Hide(error);
		}

		/// <summary>
		/// Respond to an asynchronous button press event.
		/// </summary>
		private void m_driver_OnAsyncButtonPress()
		{
            // Button presses are ignored while this control is not the visible one.
            if (this.m_focus == false)
                return;

			// The host's controls stay disabled until the read or write, including its progress
			// output, has finished.
			m_registry.EnableControls = false;
			if (m_write)
			{
				WriteData();
			}
			else
			{
				ReadData();
			}
			m_registry.EnableControls = true;
		}

		/// <summary>
		/// Clear the asset and id fields.
		/// </summary>
		private void btnClear_Click(object sender, System.EventArgs e)
		{
			SetAsset(null);
			txtTagId.Text = string.Empty;
			// lastTagId now refers to the anyTagId array instead of the ID last read.
			lastTagId = anyTagId; // clear tag id
		}

		/// <summary>
		/// Respond to an asynchronous ReadBlocks event.
		/// </summary>
		private void m_driver_OnAsyncReadBlocks()
		{
			// Ignored while hidden; otherwise the driver's collected block data is shown through
			// HandleReadBlocks.
			if (this.m_focus == false)
				return;

			HandleReadBlocks();
		}

	}
}
