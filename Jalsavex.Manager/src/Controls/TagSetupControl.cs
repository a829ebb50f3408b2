/*
 * Reads an RFID tag's data blocks through the IDBlue driver into a byte buffer shown in a hex
 * editor, and writes back only the blocks the user changed. On load it takes the driver from the
 * Registry singleton, subscribes to the device's button-press event and binds the editor's Bytes
 * to the Blocks property. A button press only acts while the control has focus, and the radio
 * buttons choose between a read and a write. A read fills Blocks and keeps a copy in m_cache as a
 * baseline. A write compares Blocks with that baseline, checks that the tag in range is the one
 * read, and writes the changed blocks in short runs. Edits to the first ten blocks raise a warning
 * that is shown once until reset.
 */
namespace Jalsavex.Manager.Controls {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

  using Jalsavex.IDBlue;

	public class TagSetupControl : System.Windows.Forms.UserControl, IControl {
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox txtBytesPerBlock;
    private System.Windows.Forms.TextBox txtBlockCount;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.RadioButton radioWriteBlocks;
    private System.Windows.Forms.RadioButton radioReadBlocks;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.TextBox txtTagID;
    private System.Windows.Forms.Label label4;
    private MivoTix.WinControls.HexEditor.HexEdit hexEdit;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.CheckBox chkWriteToAnyTag;
    private System.Windows.Forms.Button btnClear;
    private System.Windows.Forms.Button btnUndo;
    private RfidProtocolControl rfidProtocolControl1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Taken from Registry.GetInstance on load; its Connected flag gates OnEnter and its
    /// EnableControls flag is switched off around each read or write.
    /// </summary>
    private Registry m_registry = null;

    /// <summary>
    /// Stays null when the registry has no driver, and then the button-press handler is never
    /// subscribed.
    /// </summary>
    private IDBlueNET m_driver = null;
    
    private Jalsavex.IDBlue.Lowlevel.DeviceManagement m_management = null;

    /// <summary>
    /// The data being edited, starting as 256 zero bytes; every assignment through Blocks replaces
    /// it with a copy.
    /// </summary>
    private byte [] m_blocks = new byte[256];
    /// <summary>
    /// The setter copies the array, so the caller's array and this buffer never share storage; for
    /// example, Undo assigns m_cache here and the cache stays unchanged by later edits.
    /// </summary>
    public byte [] Blocks {
			get {
				return m_blocks;
			}
      set {
        if (value != null) {
          m_blocks = new byte[value.Length];
          value.CopyTo(m_blocks, 0);
        } else {
          m_blocks = null;
        }
        if(this.BlocksChanged != null){
          BlocksChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// The name follows the &lt;Property&gt;Changed pattern that Windows Forms binding listens to,
    /// so raising it makes the bound editor reload Bytes.
    /// </summary>
    public event EventHandler BlocksChanged;

    /// <summary>
    /// Tag contents as last read, used as the baseline for GetWriteList, CheckForCriticalChanges
    /// and Undo; null before any read and after Clear.
    /// </summary>
    private byte[] m_cache = null;

    /// <summary>
    /// Set once the user has been warned about critical changes so the warning is not repeated; a
    /// read, Undo or Clear resets it.
    /// </summary>
    private bool m_notified = false;
    /// <summary>
    /// Layout and ID of the last tag read; while null, WriteBlocks refuses to write.
    /// </summary>
    private TagInformation m_lastTagInfo = null;

    /// <summary>
    /// Set by OnEnter and cleared by OnExit; the button-press handler ignores presses while it is
    /// false.
    /// </summary>
    private bool m_hasFocus = false;

		public TagSetupControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
      this.label2 = new System.Windows.Forms.Label();
      this.txtBytesPerBlock = new System.Windows.Forms.TextBox();
      this.txtBlockCount = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.radioWriteBlocks = new System.Windows.Forms.RadioButton();
      this.radioReadBlocks = new System.Windows.Forms.RadioButton();
      this.label8 = new System.Windows.Forms.Label();
      this.txtTagID = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.hexEdit = new MivoTix.WinControls.HexEditor.HexEdit();
      this.label1 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.chkWriteToAnyTag = new System.Windows.Forms.CheckBox();
      this.btnClear = new System.Windows.Forms.Button();
      this.btnUndo = new System.Windows.Forms.Button();
      this.rfidProtocolControl1 = new Jalsavex.Manager.Controls.RfidProtocolControl();
      this.SuspendLayout();
      // 
      // label2
      // 
      this.label2.Font = new System.Drawing.Font("Arial", 9F);
      this.label2.ForeColor = System.Drawing.Color.White;
      this.label2.Location = new System.Drawing.Point(496, 80);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(48, 16);
      this.label2.TabIndex = 40;
      this.label2.Text = "ASCII";
      // 
      // txtBytesPerBlock
      // 
      this.txtBytesPerBlock.Font = new System.Drawing.Font("Arial", 9F);
      this.txtBytesPerBlock.Location = new System.Drawing.Point(128, 144);
      this.txtBytesPerBlock.Name = "txtBytesPerBlock";
      this.txtBytesPerBlock.ReadOnly = true;
      this.txtBytesPerBlock.Size = new System.Drawing.Size(56, 21);
      this.txtBytesPerBlock.TabIndex = 38;
      this.txtBytesPerBlock.Text = "";
      // 
      // txtBlockCount
      // 
      this.txtBlockCount.Font = new System.Drawing.Font("Arial", 9F);
      this.txtBlockCount.Location = new System.Drawing.Point(128, 112);
      this.txtBlockCount.Name = "txtBlockCount";
      this.txtBlockCount.ReadOnly = true;
      this.txtBlockCount.Size = new System.Drawing.Size(56, 21);
      this.txtBlockCount.TabIndex = 37;
      this.txtBlockCount.Text = "";
      // 
      // label9
      // 
      this.label9.Font = new System.Drawing.Font("Arial", 9F);
      this.label9.ForeColor = System.Drawing.Color.White;
      this.label9.Location = new System.Drawing.Point(16, 144);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(96, 23);
      this.label9.TabIndex = 36;
      this.label9.Text = "Bytes Per Block";
      // 
      // label5
      // 
      this.label5.Font = new System.Drawing.Font("Arial", 9F);
      this.label5.ForeColor = System.Drawing.Color.White;
      this.label5.Location = new System.Drawing.Point(16, 112);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(72, 23);
      this.label5.TabIndex = 35;
      this.label5.Text = "Block Count";
      // 
      // radioWriteBlocks
      // 
      this.radioWriteBlocks.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
      this.radioWriteBlocks.Font = new System.Drawing.Font("Arial", 9F);
      this.radioWriteBlocks.ForeColor = System.Drawing.Color.White;
      this.radioWriteBlocks.Location = new System.Drawing.Point(128, 248);
      this.radioWriteBlocks.Name = "radioWriteBlocks";
      this.radioWriteBlocks.Size = new System.Drawing.Size(96, 32);
      this.radioWriteBlocks.TabIndex = 21;
      this.radioWriteBlocks.Text = "Write Data";
      this.radioWriteBlocks.CheckedChanged += new System.EventHandler(this.radioReadBlocks_CheckedChanged);
      // 
      // radioReadBlocks
      // 
      this.radioReadBlocks.Checked = true;
      this.radioReadBlocks.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
      this.radioReadBlocks.ForeColor = System.Drawing.Color.White;
      this.radioReadBlocks.Location = new System.Drawing.Point(128, 216);
      this.radioReadBlocks.Name = "radioReadBlocks";
      this.radioReadBlocks.Size = new System.Drawing.Size(96, 24);
      this.radioReadBlocks.TabIndex = 20;
      this.radioReadBlocks.TabStop = true;
      this.radioReadBlocks.Text = "Read Data";
      this.radioReadBlocks.CheckedChanged += new System.EventHandler(this.radioReadBlocks_CheckedChanged);
      // 
      // label8
      // 
      this.label8.Font = new System.Drawing.Font("Arial", 9F);
      this.label8.ForeColor = System.Drawing.Color.White;
      this.label8.Location = new System.Drawing.Point(16, 80);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(56, 23);
      this.label8.TabIndex = 30;
      this.label8.Text = "Tag ID";
      // 
      // txtTagID
      // 
      this.txtTagID.Font = new System.Drawing.Font("Arial", 9F);
      this.txtTagID.Location = new System.Drawing.Point(128, 80);
      this.txtTagID.Name = "txtTagID";
      this.txtTagID.ReadOnly = true;
      this.txtTagID.Size = new System.Drawing.Size(160, 21);
      this.txtTagID.TabIndex = 31;
      this.txtTagID.Text = "";
      // 
      // label4
      // 
      this.label4.Font = new System.Drawing.Font("Century Gothic", 11.25F, System.Drawing.FontStyle.Bold);
      this.label4.ForeColor = System.Drawing.Color.White;
      this.label4.Location = new System.Drawing.Point(16, 8);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(224, 32);
      this.label4.TabIndex = 34;
      this.label4.Text = "Tag Configuration Tool";
      // 
      // hexEdit
      // 
      this.hexEdit.AddressFormat = MivoTix.WinControls.HexEditor.AddressFormat.Hex;
      this.hexEdit.AddressSize = 4;
      this.hexEdit.BackColor = System.Drawing.Color.White;
      this.hexEdit.BookmarkImage = null;
      this.hexEdit.CaretPosition = 0;
      this.hexEdit.Columns = 4;
      this.hexEdit.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Bold);
      this.hexEdit.ForeColor = System.Drawing.SystemColors.ControlText;
      this.hexEdit.GroupLinesDashPattern = null;
      this.hexEdit.LeftBarWidth = 0;
      this.hexEdit.Location = new System.Drawing.Point(360, 104);
      this.hexEdit.Name = "hexEdit";
      this.hexEdit.ShowAddress = false;
      this.hexEdit.ShowGroupLines = true;
      this.hexEdit.Size = new System.Drawing.Size(192, 192);
      this.hexEdit.TabIndex = 0;
      // 
      // label1
      // 
      this.label1.Font = new System.Drawing.Font("Arial", 9F);
      this.label1.ForeColor = System.Drawing.Color.White;
      this.label1.Location = new System.Drawing.Point(392, 80);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(48, 16);
      this.label1.TabIndex = 41;
      this.label1.Text = "HEX";
      // 
      // label3
      // 
      this.label3.Font = new System.Drawing.Font("Arial", 9F);
      this.label3.ForeColor = System.Drawing.Color.White;
      this.label3.Location = new System.Drawing.Point(304, 184);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(48, 16);
      this.label3.TabIndex = 42;
      this.label3.Text = "Blocks";
      // 
      // chkWriteToAnyTag
      // 
      this.chkWriteToAnyTag.Font = new System.Drawing.Font("Arial", 9F);
      this.chkWriteToAnyTag.ForeColor = System.Drawing.Color.White;
      this.chkWriteToAnyTag.Location = new System.Drawing.Point(128, 168);
      this.chkWriteToAnyTag.Name = "chkWriteToAnyTag";
      this.chkWriteToAnyTag.Size = new System.Drawing.Size(112, 40);
      this.chkWriteToAnyTag.TabIndex = 43;
      this.chkWriteToAnyTag.Text = "Write to any tag";
      // 
      // btnClear
      // 
      this.btnClear.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
      this.btnClear.Location = new System.Drawing.Point(308, 360);
      this.btnClear.Name = "btnClear";
      this.btnClear.Size = new System.Drawing.Size(104, 23);
      this.btnClear.TabIndex = 44;
      this.btnClear.Text = "Clear";
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
      // 
      // btnUndo
      // 
      this.btnUndo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(207)), ((System.Byte)(230)));
      this.btnUndo.Location = new System.Drawing.Point(172, 360);
      this.btnUndo.Name = "btnUndo";
      this.btnUndo.Size = new System.Drawing.Size(104, 23);
      this.btnUndo.TabIndex = 45;
      this.btnUndo.Text = "Undo Changes";
      this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
      // 
      // rfidProtocolControl1
      // 
      this.rfidProtocolControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
      this.rfidProtocolControl1.Location = new System.Drawing.Point(8, 40);
      this.rfidProtocolControl1.Name = "rfidProtocolControl1";
      this.rfidProtocolControl1.Size = new System.Drawing.Size(296, 40);
      this.rfidProtocolControl1.TabIndex = 46;
      // 
      // TagSetupControl
      // 
      this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(115)), ((System.Byte)(130)), ((System.Byte)(171)));
      this.Controls.Add(this.rfidProtocolControl1);
      this.Controls.Add(this.btnUndo);
      this.Controls.Add(this.btnClear);
      this.Controls.Add(this.chkWriteToAnyTag);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.txtTagID);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.radioWriteBlocks);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.txtBlockCount);
      this.Controls.Add(this.txtBytesPerBlock);
      this.Controls.Add(this.radioReadBlocks);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.hexEdit);
      this.Name = "TagSetupControl";
      this.Size = new System.Drawing.Size(584, 400);
      this.Load += new System.EventHandler(this.TagSetupControl_Load);
      this.ResumeLayout(false);

    }
		#endregion

    private void SetupDataBinding() {
      
			// The hexEdit.Bytes property is bound to the Blocks property.
			// Changes made in the editor modify the associated data source, and
			// the BlocksChanged event tells the editor when Blocks is replaced.
      
			this.hexEdit.DataBindings.Add(new Binding( "Bytes", this, "Blocks" ));
    }

    /// <summary>
    /// The DesignMode check keeps the designer from reaching the registry and the driver, and the
    /// data binding is also set up only at run time.
    /// </summary>
    private void TagSetupControl_Load(object sender, System.EventArgs e) {
      if (!DesignMode) {
        m_registry = Registry.GetInstance();
        if (m_registry != null) {
          m_driver = m_registry.IDBlueDriver;
          if (m_driver != null) {
            m_management = m_driver.Management;
            m_driver.OnAsyncButtonPress += new ButtonPressed(m_driver_OnAsyncButtonPress);
          } 
        }
        SetupDataBinding();        
      } 
    }

    #region IControl Members

    public void Cleanup() {
    }

    /// <summary>
    /// m_registry is non-null whenever m_driver is, because the driver was taken from it, so the
    /// Connected check cannot reach a null registry.
    /// </summary>
    public void OnEnter() {
      m_hasFocus = true;
      if ((m_driver != null) && m_registry.Connected) {
        m_driver.BeginButtonPress();
      }
    }

    /// <summary>
    /// Button-press monitoring is not stopped here, so presses can still arrive, but the handler
    /// ignores them once the flag is false.
    /// </summary>
    public void OnExit() {
      m_hasFocus = false;
    }

    /// <summary>
    /// Reads the tag info and then every block in chunks, fills the hex editor and records the
    /// result as the new baseline in m_cache.
    /// </summary>
    private void ReadBlocks() {
      byte [] data = null;
      MasterProgressForm masterProgressForm = MasterProgressForm.Instance;
      masterProgressForm.Show();
      bool error = false;

      masterProgressForm.PrintMsg("Reading tag info... ");
      if ((!error) && (m_driver.GetTagInfo(out m_lastTagInfo) == ErrorCode.Success)) {
        masterProgressForm.PrintHeader("success. \r\n");
      } else {
        masterProgressForm.PrintError("failed. \r\n");;
        error = true;
      }
      if (!error && (m_lastTagInfo != null)) {
        ArrayList blocks = new ArrayList();
        int blockCount = m_lastTagInfo.BlockCount;
        int blockSize = m_lastTagInfo.BytesPerBlock;
        // The chunk size starts at 8 and only shrinks. For 28 blocks the reads are 0–7, 8–15,
        // 16–23 and then 24–27. For 27 blocks the last reads are 24–25 and then 26 alone.
        int blockstoRead = 8;
        // Blocks are copied in the order the driver returns them, back to back, so byte i belongs
        // to block i / blockSize.
        data = new byte[blockCount*blockSize];
        int dataIndex = 0;
        for (int block = 0; (block < blockCount) && !error; block += blockstoRead) {
          while (blockstoRead > blockCount - block) {
            blockstoRead /= 2;
          }
          masterProgressForm.PrintMsg("Reading block " + block + " to " + (block + blockstoRead - 1) + "... ");
          if ((!error) && (m_driver.ReadBlocks(block, blockstoRead, out blocks) == ErrorCode.Success)) {
            masterProgressForm.PrintHeader("success.\r\n");
            foreach (Block blk in blocks) {
              foreach (byte dt in blk.Data) {
                data[dataIndex++] = dt;                      
              }
            }                 
          } else {
            masterProgressForm.PrintError("failed.\r\n");;
            error = true;
          }
        }
      }
      // EndCommands runs on both the success and the failure path, and receives the error flag.
      m_driver.EndCommands(error);    
      if (error) {
        // The buffer is cleared in place rather than through the setter, so the event is raised by
        // hand to refresh the editor; m_cache keeps its old contents.
        System.Array.Clear(m_blocks, 0, m_blocks.Length);
        this.BlocksChanged(this, new EventArgs()); // trigger everyone to do clear for us
        m_lastTagInfo = null; 
        txtTagID.Clear();
        txtBlockCount.Clear();
        txtBytesPerBlock.Clear();
        masterProgressForm.PrintMsg("There were errors. Stopping.\r\n");
      } else {
        // With one column per byte of a block, each editor row shows exactly one block.
        hexEdit.Columns = m_lastTagInfo.BytesPerBlock;
        // Show info
        string tagId = String.Empty;
        // Each byte becomes two uppercase hex digits, so the bytes 0x0A and 0xFF give "0AFF".
        foreach (byte b in m_lastTagInfo.TagId) {
          tagId += Convert.ToString(b, 16).ToUpper().PadLeft(2, '0');
        }
        txtTagID.Text = tagId;
        txtBlockCount.Text = Convert.ToString(m_lastTagInfo.BlockCount);
        txtBytesPerBlock.Text = Convert.ToString(m_lastTagInfo.BytesPerBlock);

        // Going through the setter refreshes the editor, and m_cache gets its own copy so that
        // later edits can be compared with it.
        this.Blocks = data;

        m_cache = new byte[data.Length];

        data.CopyTo(m_cache, 0);
        m_notified = false;
        masterProgressForm.PrintMsg("Done.\r\n");
      }    
      masterProgressForm.Hide(error);
    }

    /// <summary>
    /// Compares bytes over the shorter of the two buffers and maps each differing index to its
    /// block. With 4 bytes per block, changes at bytes 5, 6 and 13 give [1, 3]: each block is
    /// listed once, in ascending order. This is called only from WriteBlocks, after m_lastTagInfo
    /// is known to be non-null.
    /// </summary>
    private ArrayList GetWriteList() {
      ArrayList writeBlocks = new ArrayList();
      if ((m_blocks != null) && (m_cache != null)) {
        for (int i = 0; (i < m_blocks.Length) && (i < m_cache.Length); ++i) {
          if (m_blocks[i] != m_cache[i]) {
            int block = i/m_lastTagInfo.BytesPerBlock;
            if (!writeBlocks.Contains(block)) {
              writeBlocks.Add(block);
            }
          }
        }
      }
      return writeBlocks;      
    }

    private bool WriteBlocks() {
      string faultReason = String.Empty;
      byte [] data = null;
      bool error = false;
      // m_notified is set before the question, so after answering No the next press goes on
      // without asking again.
      if (CheckForCriticalChanges()) {      
        m_notified = true;
        YesNoForm yesNoForm = new YesNoForm(this, "You have changed block data that IDBlue Manager uses for tag identification and information.  Do you wish to continue?");
        if (yesNoForm.ShowDialog() == DialogResult.No) {
          yesNoForm.Dispose();
          error = true;
          return !error;
        }
        yesNoForm.Dispose();
      }
      if (m_lastTagInfo == null) {
        new MessageForm(this, "Please read a tag before attempting to write data.").ShowDialog();
        m_driver.EndCommands(true);
      } else if (m_blocks != null) { // Must have blocks so that this will work before we get started
        MasterProgressForm masterProgressForm = MasterProgressForm.Instance;
        masterProgressForm.Show();
        // Re-reads whatever tag is in range and uses its data as the new baseline and its info as
        // m_lastTagInfo, so the diff and the identity check below apply to that tag.
        if (chkWriteToAnyTag.Checked) {
          // Need to get m_cache so we know what to write
          ArrayList blocks = new ArrayList();          
          masterProgressForm.PrintMsg("Reading tag info... ");
          if ((!error) && (m_driver.GetTagInfo(out m_lastTagInfo) == ErrorCode.Success)) {
            masterProgressForm.PrintHeader("success. \r\n");
          } else {
            masterProgressForm.PrintError("failed. \r\n");;
            m_lastTagInfo = null;
            error = true;
          }
          if (!error && (m_lastTagInfo != null)) {
            int blockCount = m_lastTagInfo.BlockCount;
            int blockSize = m_lastTagInfo.BytesPerBlock;
            int blockstoRead = 8;
            data = new byte[blockCount*blockSize];
            int dataIndex = 0;
            for (int block = 0; (block < blockCount) && !error; block += blockstoRead) {
              while (blockstoRead > blockCount - block) {
                blockstoRead /= 2;
              }
              masterProgressForm.PrintMsg("Reading block " + block + " to " + (block + blockstoRead - 1) + "... ");
              if ((!error) && (m_driver.ReadBlocks(block, blockstoRead, out blocks) == ErrorCode.Success)) {
                masterProgressForm.PrintHeader("success.\r\n");
                foreach (Block blk in blocks) {
                  foreach (byte dt in blk.Data) {
                    data[dataIndex++] = dt;                 
                  }
                }                 
              } else {
                masterProgressForm.PrintError("failed.\r\n");;
                error = true;
              }
            }
            // Setup cache here.
            if (!error) {
              m_cache = new byte[blockCount*blockSize];
              data.CopyTo(m_cache, 0);
            }
          }
        }
        // Need to double check that the current tag is the same tag that the user read earlier
        if (!error && (m_lastTagInfo != null)) {
          TagInformation newInfo = new TagInformation();
          if (m_driver.GetTagInfo(out newInfo) == ErrorCode.Success) {
            bool same = true;
            if (newInfo.TagId.Length == m_lastTagInfo.TagId.Length) {
              for (int i = 0; i < newInfo.TagId.Length; ++i) {
                if (newInfo.TagId[i] != m_lastTagInfo.TagId[i]) {
                  same = false;
                }
              }
            } else {
              same = false;
            }
            if (!same) {
              error = true;
              faultReason = "Trying to write to wrong tag.";
            }
          } else {
            error = true;
            faultReason = "Could not find tag.";
          }
          // Split the current data into whole blocks, since a block is the smallest unit that can be written.
          // The edited data can be shorter than the tag in range (after Clear, or read from a smaller
          // tag): blocks past its end are left out, as the write list never reaches them.
          ArrayList blockData = new ArrayList();
          int maxBlock = m_lastTagInfo.BlockCount;
          int bytesPerBlock = m_lastTagInfo.BytesPerBlock;
          // Each entry in blockData is indexed by block number, which lets GetRange(fromBlock,
          // count) select blocks directly.
          for (int i = 0; (i < maxBlock) && (i*bytesPerBlock < Blocks.Length); ++i) {
            Block blk = new Block();
            blk.Data = new byte[bytesPerBlock];
            Array.Copy(Blocks, i*bytesPerBlock, blk.Data, 0, Math.Min(bytesPerBlock, Blocks.Length - i*bytesPerBlock));
            blockData.Add(blk);
          }

          // If it's the same tag, let's find out what has changed and construct a write list
          ArrayList writeList = GetWriteList();

          if (writeList != null) {
            // The loop stops as soon as an error is set, so after a failed identity check no block
            // is written, even though the write list was built.
            while ((writeList.Count > 0) && !error) {
              ArrayList blocksToWrite = new ArrayList();
              int lastBlock = (int)writeList[0];
              writeList.RemoveAt(0);
              blocksToWrite.Add(lastBlock);

              bool doneSection = false;
              while ((!doneSection) && (writeList.Count > 0)) {
                // A run takes the next changed block while it is at most 2 past the last one
                // taken, and closes once it holds 4. For [1,2,5,6,7,8,9,20] the runs are 1–2, 5–8,
                // 9 and 20. For [1,3,5] the single run writes blocks 1–5, including the unchanged
                // blocks 2 and 4 taken from the current data.
                if (((int)writeList[0] - lastBlock > 2) || (blocksToWrite.Count > 3)) {
                  doneSection = true;
                } else {
                  lastBlock = (int)writeList[0];
                  writeList.RemoveAt(0);
                  blocksToWrite.Add(lastBlock);
                }
              }
              if (blocksToWrite.Count > 0) {
                int fromBlock = (int)blocksToWrite[0];
                int toBlock = (int)blocksToWrite[blocksToWrite.Count - 1];
                int count = toBlock - fromBlock + 1;
                masterProgressForm.PrintMsg("Writing blocks " + fromBlock + " to " + toBlock + "... ");
                if ((!error) && (m_driver.WriteBlocks(m_lastTagInfo.TagId, fromBlock, blockData.GetRange(fromBlock, count)) == ErrorCode.Success)) {
                  masterProgressForm.PrintHeader("success.\r\n");
                } else {
                  masterProgressForm.PrintError("failed.\r\n");;
                  error = true;
                  faultReason = "Failed writing data.";
                  break;
                }
              }
            } // End while list not empty
          }
        }
        // EndCommands is called once, after all runs have been written or the first failure
        // occurs.
        m_driver.EndCommands(error);   
        if (error){
          masterProgressForm.PrintError(faultReason);
        } else {
          masterProgressForm.PrintMsg("Done.\r\n");
        }
        masterProgressForm.Hide(error);
      }
      return !error;
    }

    /// <summary>
    /// Controls are disabled for the length of the operation. After a successful write the mode
    /// switches back to Read, so the next press reads the tag back.
    /// </summary>
    private void m_driver_OnAsyncButtonPress() {
      if (m_hasFocus) {
        m_registry.EnableControls = false;
        if ((radioReadBlocks.Checked) && (m_driver != null)) { // Check read radio button
          ReadBlocks();
        } else if ((radioWriteBlocks.Checked) && (m_driver != null)) {
          bool success = WriteBlocks();
          if (success) {
            radioReadBlocks.Checked = true;
          }
        }
        m_registry.EnableControls = true;
      }
    }
    #endregion

    /// <summary>
    /// blockPointer runs as one byte index across blocks, covering bytes 0 to 10*BytesPerBlock-1,
    /// or the whole tag if it has fewer than ten blocks. With 4 bytes per block that is bytes 0–39.
    /// It returns false once the user has been warned.
    /// </summary>
    private bool CheckForCriticalChanges() {
      bool criticalChanges = false;
      if (!m_notified) {
        if ((m_lastTagInfo != null) && (m_cache != null)) {
          int blockPointer = 0;
          for (int block = blockPointer; (block < 10) && (block < m_lastTagInfo.BlockCount) && !criticalChanges; ++block) {
            for (int byteCount = 0; (byteCount < m_lastTagInfo.BytesPerBlock) && !criticalChanges; ++byteCount) {
              if (m_blocks[blockPointer] != m_cache[blockPointer]) {
                criticalChanges = true;
              }
              ++blockPointer;
            }
          }
        }
      }
      return criticalChanges;
    }

    /// <summary>
    /// Both radio buttons share this handler, and both new fonts are built from the read button's
    /// font family and size.
    /// </summary>
    private void radioReadBlocks_CheckedChanged(object sender, System.EventArgs e) {
      System.Drawing.Font f = radioReadBlocks.Font;
      if (radioReadBlocks.Checked) {
        radioReadBlocks.Font = new System.Drawing.Font(f.FontFamily.Name, f.Size, System.Drawing.FontStyle.Bold);
        radioWriteBlocks.Font = new System.Drawing.Font(f.FontFamily.Name, f.Size, System.Drawing.FontStyle.Regular);
      } else if (radioWriteBlocks.Checked) {
        radioReadBlocks.Font = new System.Drawing.Font(f.FontFamily.Name, f.Size, System.Drawing.FontStyle.Regular);
        radioWriteBlocks.Font = new System.Drawing.Font(f.FontFamily.Name, f.Size, System.Drawing.FontStyle.Bold);
        if (CheckForCriticalChanges()) {
          new MessageForm(this, "You have changed block data that IDBlue Manager uses for tag identification and information.  To undo these changes, click the Undo button.").ShowDialog();
          m_notified = true;
        }
      }
    }

    /// <summary>
    /// The setter copies m_cache, so the cache stays an independent baseline. Without a cache the
    /// buffer goes back to 256 zero bytes. Resetting m_notified lets the warning appear again.
    /// </summary>
    private void btnUndo_Click(object sender, System.EventArgs e) {
      if (m_cache != null) {
        this.Blocks = m_cache;     
      } else {
				this.Blocks = new byte[256];
      }
      m_notified = false;
    }

    /// <summary>
    /// Dropping the cache and the tag info means a later write asks for a read first, and
    /// GetWriteList returns an empty list.
    /// </summary>
    private void btnClear_Click(object sender, System.EventArgs e) {
      this.Blocks = new byte[256];
      m_cache = null;
      txtTagID.Text = String.Empty;
      txtBlockCount.Text = String.Empty;
      txtBytesPerBlock.Text = String.Empty;
      m_lastTagInfo = null;
      m_notified = false;
    }
  }
}
