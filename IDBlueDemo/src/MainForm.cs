/*
 * Windows Forms front end for an IDBlue Bluetooth RFID reader that reads asset data from a tag,
 * shows its image, type and department, and can write that data back or clear the tag. The driver
 * is created in the constructor, connected from the File menu, and reports back through events:
 * device activation, button presses and asynchronous block reads. The accessMode property is
 * shared state: setting it also arms the driver, so READ starts an async block read and WRITE or
 * CLEAR waits for the reader's button. OnButtonPress then sends the press to the read, write or
 * clear handler for the current mode. Each handler returns the form to read mode and restores the
 * normal screen that DisplayCancelScreen hides.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Jalsavex.IDBlue;


namespace IDBlueDemo
{
  public class MainForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label typeLabel;
    private System.Windows.Forms.Label tagIDLabel;
    private System.Windows.Forms.MainMenu mainMenu;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.PictureBox assetPictureBox;
    private System.Windows.Forms.MenuItem exitMenuItem;
    private System.Windows.Forms.TextBox tagIDTextBox;
    private System.Windows.Forms.MenuItem setupMenuItem;
    private System.Windows.Forms.TextBox typeTextBox;
    private System.Windows.Forms.Label lblStatus;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.Label lblDept;
    private System.Windows.Forms.Button btnWrite;
    private System.Windows.Forms.ComboBox cmbDept;
    private System.Windows.Forms.Button btnClear;
    private Hashtable ht = new Hashtable();
    public const string beepPath = @"\Windows\default.wav";
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label lblQuestionMark;
    private System.Windows.Forms.Panel writePanel;
    private System.Windows.Forms.Label lblWritingMessage;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Panel pnlConStatus;
    private System.Windows.Forms.MenuItem mnuHelpAbout;
    private System.Windows.Forms.MenuItem connectMenuItem;
    private System.Windows.Forms.MenuItem mnuTools;
    private System.Windows.Forms.MenuItem mnuToolsClearTag;
    private System.Windows.Forms.MenuItem mnuToolsChangeImage;
    private System.Windows.Forms.PictureBox pictureBox1;
    /// <summary>
    /// Created in MainForm_Load; it fills the department list and converts between department
    /// strings and the lookup values stored on tags.
    /// </summary>
    private AssetDB m_AssetDB;

    private enum AMode
    {
      READ, WRITE, CLEAR
    }

    /// <summary>
    /// Backing field for accessMode; assign through the property so the driver is armed for the new
    /// mode.
    /// </summary>
    private AMode _accessMode = AMode.READ;

    private AMode accessMode
    {
      get { return _accessMode; }
      // Setting the mode always talks to the driver when it is connected, so even a reassignment
      // of the same mode starts a new async read or a new button wait.
      set
      {
        _accessMode = value;

        switch (_accessMode)
        {
          case AMode.READ:
            if (edriver.IsConnected)
              edriver.BeginReadBlocks(0, TagData.BlocksToWrite);
            break;
          case AMode.WRITE:
          case AMode.CLEAR:
            if (edriver.IsConnected)
            {
              edriver.BeginButtonPress();
            }
            break;
        }
      }
    }

    /// <summary>
    /// Cached by ImagePath; GetNewImage and SetImage read this field directly, so they depend on
    /// the constructor having read ImagePath first.
    /// </summary>
    private string imagePath = null;
    /// <summary>
    /// True between the activated event and a disconnect or failure; it decides whether the Connect
    /// item connects or disconnects.
    /// </summary>
    private bool activated = false;
    /// <summary>
    /// Base name of the shown image, without ".bmp"; HandleTagWrite stores it on the tag.
    /// </summary>
    private string currentImageName = "";

    Font fontBold = new Font ("Tahoma", 10, FontStyle.Bold);
    Font fontRegular = new Font ("Tahoma", 10, FontStyle.Regular);
    Color boldColor = Color.Green;
    Color regularColor = Color.Gray;

    /// <summary>
    /// Directory of the first module of the running assembly, worked out on the first read and
    /// reused after that.
    /// </summary>
    private string ImagePath
    {
      get
      {
        if (imagePath == null)
        {
          Module[] mods=Assembly.GetExecutingAssembly().GetModules();
          imagePath = Path.GetDirectoryName(mods[0].FullyQualifiedName);
        }
        return imagePath;
      }
    }

    /// <summary>
    /// Status form shown while a button-press command runs and hidden by each handler on every exit
    /// path.
    /// </summary>
    private TagAccessForm tagForm;
    private IDBlueNET edriver;
    public PendingForm pForm;

    public MainForm()
    {
      InitializeComponent();

      try
      {
        // If the driver fails to initialize, the form closes and the rest of the setup is skipped.
        this.edriver = new IDBlueNET(IDBlueConnectionMethod.Bluetooth);

        // A stored address of all zeros is treated as no device, so the driver keeps its default
        // device.
        Device device = Utility.GetDeviceSettings();

        //If we have a device, set the string for connecting accordingly
        if (device != null && device.AddressStr != "00:00:00:00:00:00")
          edriver.Device = device.AddressStr;

        edriver.OnAsyncButtonPress += new ButtonPressed(this.OnButtonPress);
        edriver.OnAsyncReadBlocks += new AsyncTagEvent(this.OnAsyncReadBlocks);
        edriver.OnDeviceActivated += new Jalsavex.IDBlue.DeviceActivated(this.edriver_OnDeviceActivated);
        edriver.OnDeviceDeactivated += new Jalsavex.IDBlue.DeviceDeactivated(this.edriver_OnDeviceDeactivated);
        edriver.OnConnectFailed += new Jalsavex.IDBlue.DeviceEvent(this._driver_OnConnectFailed);
      }
      catch (IDBlueInitException iE)
      {
        MessageBox.Show("Could not initialize IDBlue driver: " + iE.ToString());
        this.Close();
        return;
      }

      try
      {
        //Store bitmaps in a hashtable for quicker reference later.
        DirectoryInfo di = new DirectoryInfo(ImagePath);
        // Any failure while loading the bitmaps is ignored and the form starts without them.
        if (di.Exists)
        {
          System.IO.FileInfo[] fis = di.GetFiles("*.bmp");
          foreach (FileInfo fi in fis)
          {
            ht.Add(fi.Name, new Bitmap(fi.FullName));
          }
        }

      }
      catch (Exception)
      {
      }

      lblStatus.Text = "";

      this.tagForm = new TagAccessForm();

      // Centres the tag form horizontally 90 pixels from the top; a 240-wide form and a 200-wide
      // tag form give x = 20.
      this.tagForm.Location = new System.Drawing.Point((this.Width - this.tagForm.Width) / 2, 90);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    private void MainForm_Load(object sender, System.EventArgs e)
    {
      try
      {
        m_AssetDB = new AssetDB();
      }
      catch (Exception)
      {
        MessageBox.Show("Error reading database");
        this.Close();

        return;
      }

      // Each row's "val" column becomes a combo item; UpdateForm later selects by that exact
      // string, so resolved department names must match these items.
      foreach (DataRow dr in m_AssetDB.LookupTable.Rows)
      {
        cmbDept.Items.Add(dr["val"].ToString());
      }

      lblStatus.Text = "Not connected to an IDBlue device.";
    }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main()
    {
      Application.Run(new MainForm());
    }

    private void Cleanup()
    {
      this.edriver.Dispose();
    }

    /// <summary>
    /// Runs when the reader's button is pressed after BeginButtonPress; the tag form is shown and
    /// DoEvents lets it paint before the blocking driver calls in the handlers.
    /// </summary>
    public void OnButtonPress()
    {
      tagForm.Show();
      Application.DoEvents();

      switch (accessMode)
      {
        case AMode.READ:
          HandleTagRead();
          break;
        case AMode.WRITE:
          HandleTagWrite();
          break;
        case AMode.CLEAR:
          HandleTagClear();
          break;
      }
    }

    /// <summary>
    /// Completion of the async read started by setting read mode; the raw block bytes are parsed
    /// into TagData, which is null for an unrecognized tag.
    /// </summary>
    public void OnAsyncReadBlocks()
    {
      string id = edriver.AsyncData.TagId;
      byte[] tmp = edriver.AsyncData.data.Data;
      TagData tagData = TagData.ParseBytes(tmp);

      UpdateForm(id, tagData);
    }

    /// <summary>
    /// Update the form after the tag is read.
    /// </summary>
    /// <param name="tagId">The ID of the tag that was read</param>
    /// <param name="tagData">Tag data. Can be null for unrecognized tags.</param>
    internal void UpdateForm(string tagId, TagData tagData)
    {
      // The ID is shown even for unrecognized tags; HandleTagWrite later compares the scanned tag
      // against this text.
      tagIDTextBox.Text = tagId;
      if (tagData != null)
      {
        tagData.TagID = tagId;

        string deptString = null;
        // The department string comes from the stored lookup value and selects the matching combo
        // item.
        m_AssetDB.ResolveLookupValueToString(tagData.LookupVal, out deptString);

        cmbDept.SelectedItem = deptString;
        typeTextBox.Text = tagData.FreeFormText;
        SetImage(tagData.ImageFileName);
      }
      else
      {
        //Tag is unrecognized
        ClearCancelScreen();
        tagForm.Hide();
        TagData data = new TagData();
        data.TagID = tagId;
        MessageBox.Show("This tag is not recognized.  " +
          "Please select an image and write data to tag.");
        // Lets the user choose an image for an unrecognized tag so it can then be written.
        GetNewImage();
      }

      // Both branches end here: a sound, a success status, write and clear enabled, and the normal
      // screen restored.
      PlaySound();

      lblStatus.Text = "Reading succeeded.";
      btnWrite.Visible = true;
      btnWrite.Enabled = true;
      mnuToolsChangeImage.Enabled = true;
      btnClear.Enabled = true;
      ClearCancelScreen();
      if (tagForm.Visible)
        tagForm.Hide();
    }

    private void HandleTagRead()
    {
      ArrayList blockList = null;
      byte[] tagId;
      int start = 0;

      // Reads four blocks from block 0; EndCommands gets true on failure and false on success.
      ErrorCode err = edriver.ReadBlocks(start, 4, out blockList, out tagId);
      if (err != ErrorCode.Success)
      {
        edriver.EndCommands(true);
        lblStatus.Text = "No media found.";
        tagForm.Hide();
        return;
      }
      else
      {
        edriver.EndCommands(false);
        // Four 4-byte blocks fill the 16-byte buffer: block i lands at offset i * 4, so block 3
        // fills bytes 12 to 15.
        byte[] bData = new byte[16];
        int i = 0;
        foreach (Block block in blockList)
        {
          Array.Copy(block.Data, 0, bData, i * 4, 4);
          i++;
        }

        string id = Utility.TagIdToString(tagId);
        TagData tagData = TagData.ParseBytes(bData);
        UpdateForm(id, tagData);
      }
    }

    private void HandleTagWrite()
    {
      // Read mode is restored before any write step, so later button presses are reads whichever
      // way the write ends.
      accessMode = AMode.READ;

      int lookupVal = 0;

      //resolve the string to a lookup value using our converter
      //This will be done using regular db table queries in a real
      //app.
      string deptString = (string)this.cmbDept.SelectedItem;
      m_AssetDB.ResolveStringToLookupValue(deptString, out lookupVal);


      TagData tagData = new TagData();
      tagData.CheckSum = 21;
      tagData.FreeFormText = typeTextBox.Text;

      tagData.ImageFileName = currentImageName;
      tagData.LookupVal = lookupVal;
      byte[] bytesToWrite = TagData.GetBytes(tagData);
      // GetBytes has already said why it gave no bytes; nothing is written.
      if (bytesToWrite == null)
      {
        edriver.EndCommands(true);
        ClearCancelScreen();
        tagForm.Hide();
        return;
      }

      ArrayList blockList = new ArrayList();
      // Splits the bytes into 4-byte blocks by integer division; 16 bytes give 4 blocks, and bytes
      // past the last full multiple of four are left out.
      for (int i = 0; i < bytesToWrite.Length / 4; i++)
      {
        byte[] block = new byte[4];
        Array.Copy(bytesToWrite, i * 4, block, 0, 4);

        Block b = new Block(block);
        blockList.Add(b);
      }

      //Scan for the media before we blindly write to it.
      SelectMediaObject selectMediaObject;
      ErrorCode err = edriver.ScanMediaId(out selectMediaObject);
      if (err != ErrorCode.Success)
      {
        lblStatus.Text = "RFID tag not found";
        edriver.EndCommands(true);
        ClearCancelScreen();
        tagForm.Hide();
        return;
      }

      // The scanned ID must equal the ID on screen from the last read, so data is written only to
      // the tag that was displayed.
      if (this.tagIDTextBox.Text != selectMediaObject.MediaIDToString())
      {
        edriver.EndCommands(true);
        ClearCancelScreen();
        tagForm.Hide();

        MessageBox.Show("This tag does not match the tag on the screen. It can not be overwritten.", "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.None,
                        MessageBoxDefaultButton.Button1
          );
        return;

      }

      // Writes the blocks from block 0 to the tag found by the scan.
      err = edriver.WriteBlocks(selectMediaObject.MediaID, 0, blockList);
      if (err != ErrorCode.Success)
      {
        edriver.EndCommands(true);
        lblStatus.Text = "Error writing to tag.";
        ClearCancelScreen();
        tagForm.Hide();
        return;
      }
      edriver.EndCommands(false);
      ClearCancelScreen();

      lblStatus.Text = "Write was successful.";
      btnClear.Enabled = true;

      PlaySound();
      tagForm.Hide();
    }

    private void HandleTagClear()
    {
      // As in HandleTagWrite, read mode is restored first so every exit leaves the form reading.
      accessMode = AMode.READ;
      SelectMediaObject o;
      ErrorCode totalError = edriver.ScanMediaId(out o);
      if (totalError != ErrorCode.Success)
      {
        lblStatus.Text = "RFID tag not found";
        edriver.EndCommands(true);
        ClearCancelScreen();
        tagForm.Hide();
        return;
      }

      // Only block 0 is overwritten, with four zero bytes; the other blocks keep their contents.
      byte[] emptyBlock = new byte[4];

      int start = 0;
      ErrorCode err = edriver.WriteBlock(start, new Block(emptyBlock));
      if (err != ErrorCode.Success)
      {
        edriver.EndCommands(true);
        lblStatus.Text = "Error writing to media.";
        ClearCancelScreen();
        tagForm.Hide();
        return;
      }
      edriver.EndCommands(false);

      ClearCancelScreen();
      lblStatus.Text = "Tag has been cleared.";
      btnClear.Enabled = true;

      PlaySound();
      tagForm.Hide();
    }


    private void edriver_OnDeviceActivated()
    {
      activated = true;
      this.lblStatus.Text = "Connected";
      pnlConStatus.BackColor = Color.Green;

      // Setting read mode here starts the first async block read once the device is connected.
      accessMode = AMode.READ;
      // Continuous scanning is turned off, so reads come from the async read or a button-press
      // command.
      edriver.ContinuousScanEnabled = false;
      connectMenuItem.Text = "Disconnect";

    }

    private void edriver_OnDeviceDeactivated()
    {
      this.lblStatus.Text = "Disconnected";
      pnlConStatus.BackColor = Color.Red;
      activated = false;
      connectMenuItem.Text = "Connect";
    }

    /// <summary>
    /// Leaves the same disconnected state as the deactivation handler, plus a message box.
    /// </summary>
    private void _driver_OnConnectFailed()
    {
      this.lblStatus.Text = "Disconnected";
      pnlConStatus.BackColor = Color.Red;
      activated = false;
      connectMenuItem.Text = "Connect";

      MessageBox.Show("Connection attempt failed",
                      "Could not connect",
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Stop,
                      MessageBoxDefaultButton.Button1
        );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
      this.assetPictureBox = new System.Windows.Forms.PictureBox();
      this.typeTextBox = new System.Windows.Forms.TextBox();
      this.tagIDTextBox = new System.Windows.Forms.TextBox();
      this.typeLabel = new System.Windows.Forms.Label();
      this.tagIDLabel = new System.Windows.Forms.Label();
      this.mainMenu = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.connectMenuItem = new System.Windows.Forms.MenuItem();
      this.setupMenuItem = new System.Windows.Forms.MenuItem();
      this.exitMenuItem = new System.Windows.Forms.MenuItem();
      this.mnuTools = new System.Windows.Forms.MenuItem();
      this.mnuToolsClearTag = new System.Windows.Forms.MenuItem();
      this.mnuToolsChangeImage = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
      this.lblStatus = new System.Windows.Forms.Label();
      this.lblDept = new System.Windows.Forms.Label();
      this.btnWrite = new System.Windows.Forms.Button();
      this.cmbDept = new System.Windows.Forms.ComboBox();
      this.btnClear = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.lblQuestionMark = new System.Windows.Forms.Label();
      this.writePanel = new System.Windows.Forms.Panel();
      this.btnCancel = new System.Windows.Forms.Button();
      this.lblWritingMessage = new System.Windows.Forms.Label();
      this.pnlConStatus = new System.Windows.Forms.Panel();

      // 
      // assetPictureBox
      // 
      this.assetPictureBox.Location = new System.Drawing.Point(8, 16);
      this.assetPictureBox.Size = new System.Drawing.Size(96, 80);
      this.assetPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;

      // 
      // typeTextBox
      // 
      this.typeTextBox.Font = new System.Drawing.Font("Tahoma", 11.25f, System.Drawing.FontStyle.Regular);
      this.typeTextBox.Location = new System.Drawing.Point(88, 120);
      this.typeTextBox.MaxLength = 11;
      this.typeTextBox.Size = new System.Drawing.Size(144, 26);
      this.typeTextBox.Text = "";

      // 
      // tagIDTextBox
      // 
      this.tagIDTextBox.Font = new System.Drawing.Font("Tahoma", 11.25f, System.Drawing.FontStyle.Regular);
      this.tagIDTextBox.Location = new System.Drawing.Point(88, 152);
      this.tagIDTextBox.ReadOnly = true;
      this.tagIDTextBox.Size = new System.Drawing.Size(144, 26);
      this.tagIDTextBox.Text = "";


      // 
      // typeLabel
      // 
      this.typeLabel.Font = new System.Drawing.Font("Tahoma", 11.25f, System.Drawing.FontStyle.Regular);
      this.typeLabel.Location = new System.Drawing.Point(8, 120);
      this.typeLabel.Size = new System.Drawing.Size(56, 20);
      this.typeLabel.Text = "Type:";

      // 
      // tagIDLabel
      // 
      this.tagIDLabel.Font = new System.Drawing.Font("Tahoma", 11.25f, System.Drawing.FontStyle.Regular);
      this.tagIDLabel.Location = new System.Drawing.Point(8, 152);
      this.tagIDLabel.Size = new System.Drawing.Size(80, 20);
      this.tagIDLabel.Text = "Tag ID: ";

      // 
      // mainMenu
      // 
      this.mainMenu.MenuItems.Add(this.menuItem1);
      this.mainMenu.MenuItems.Add(this.mnuTools);
      this.mainMenu.MenuItems.Add(this.menuItem2);

      // 
      // menuItem1
      // 
      this.menuItem1.MenuItems.Add(this.connectMenuItem);
      this.menuItem1.MenuItems.Add(this.setupMenuItem);
      this.menuItem1.MenuItems.Add(this.exitMenuItem);
      this.menuItem1.Text = "File";

      // 
      // connectMenuItem
      // 
      this.connectMenuItem.Text = "Connect";
      this.connectMenuItem.Click += new System.EventHandler(this.connectMenuItem_Click);

      // 
      // setupMenuItem
      // 
      this.setupMenuItem.Text = "Setup...";
      this.setupMenuItem.Click += new System.EventHandler(this.setupMenuItem_Click);

      // 
      // exitMenuItem
      // 
      this.exitMenuItem.Text = "Exit";
      this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);

      // 
      // tools
      // 
      this.mnuTools.MenuItems.Add(this.mnuToolsClearTag);
      this.mnuTools.MenuItems.Add(this.mnuToolsChangeImage);
      this.mnuTools.Text = "Tools";

      // 
      // clearTag
      // 
      this.mnuToolsClearTag.Text = "Clear Tag";
      this.mnuToolsClearTag.Click += new System.EventHandler(this.mnuToolsClearTag_Click);

      // 
      // changeImage
      // 
      this.mnuToolsChangeImage.Enabled = false;
      this.mnuToolsChangeImage.Text = "Change Image";
      this.mnuToolsChangeImage.Click += new System.EventHandler(this.mnuToolsChangeImage_Click);

      // 
      // menuItem2
      // 
      this.menuItem2.MenuItems.Add(this.mnuHelpAbout);
      this.menuItem2.Text = "Help";

      // 
      // helpAbout
      // 
      this.mnuHelpAbout.Text = "About";
      this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);


      // 
      // lblStatus
      // 
      this.lblStatus.ForeColor = System.Drawing.SystemColors.ControlLightLight;
      this.lblStatus.Location = new System.Drawing.Point(0, 248);
      this.lblStatus.Size = new System.Drawing.Size(216, 16);
      this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;


      // 
      // lblDept
      // 
      this.lblDept.Font = new System.Drawing.Font("Tahoma", 11.25f, System.Drawing.FontStyle.Regular);
      this.lblDept.Location = new System.Drawing.Point(8, 184);
      this.lblDept.Size = new System.Drawing.Size(96, 20);
      this.lblDept.Text = "Department:";


      // 
      // btnWrite
      // 
      this.btnWrite.Enabled = false;
      this.btnWrite.Location = new System.Drawing.Point(7, 216);
      this.btnWrite.Size = new System.Drawing.Size(56, 24);
      this.btnWrite.Text = "Write";
      this.btnWrite.Visible = false;
      this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);

      // 
      // cmbDept
      // 
      this.cmbDept.DisplayMember = "hhj";
      this.cmbDept.Location = new System.Drawing.Point(96, 184);
      this.cmbDept.Size = new System.Drawing.Size(136, 22);

      // 
      // btnClear
      // 
      this.btnClear.Location = new System.Drawing.Point(187, 216);
      this.btnClear.Size = new System.Drawing.Size(48, 24);
      this.btnClear.Text = "Clear";
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);

      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.Color.White;
      this.panel1.Controls.Add(this.pictureBox1);
      this.panel1.Controls.Add(this.lblQuestionMark);
      this.panel1.Controls.Add(this.assetPictureBox);
      this.panel1.Size = new System.Drawing.Size(248, 112);
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(120, 8);
      this.pictureBox1.Size = new System.Drawing.Size(112, 88);
      this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;

      //lblQuestionMark
      this.lblQuestionMark.Font = new System.Drawing.Font("Tahoma", 60, System.Drawing.FontStyle.Bold);
      this.lblQuestionMark.Location = new System.Drawing.Point(00, 8);
      this.lblQuestionMark.Size = new System.Drawing.Size(112, 96);
      this.lblQuestionMark.Text = "?";
      this.lblQuestionMark.TextAlign = System.Drawing.ContentAlignment.TopCenter;

      //
      // writePanel
      //
      this.writePanel.Controls.Add(this.btnCancel);
      this.writePanel.Controls.Add(this.lblWritingMessage);
      this.writePanel.Location = new System.Drawing.Point(0, 112);
      this.writePanel.Size = new System.Drawing.Size(248, 160);
      this.writePanel.Visible = false;

      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(80, 120);
      this.btnCancel.Size = new System.Drawing.Size(88, 32);
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Visible = false;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // lblWritingMessage
      // 
      this.lblWritingMessage.Font = new System.Drawing.Font("Tahoma", 12, System.Drawing.FontStyle.Regular);
      this.lblWritingMessage.Location = new System.Drawing.Point(48, 32);
      this.lblWritingMessage.Size = new System.Drawing.Size(152, 64);
      this.lblWritingMessage.Text = "Write Mode. Waiting for button press.";
      this.lblWritingMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      this.lblWritingMessage.Visible = false;

      // 
      // pnlConStatus
      // 
      this.pnlConStatus.BackColor = System.Drawing.Color.Red;
      this.pnlConStatus.Location = new System.Drawing.Point(216, 248);
      this.pnlConStatus.Size = new System.Drawing.Size(16, 16);

      // 
      // MainForm
      // 
      this.BackColor = System.Drawing.SystemColors.InactiveCaption;
      this.ClientSize = new System.Drawing.Size(242, 273);
      this.Controls.Add(pnlConStatus);
      this.Controls.Add(btnClear);
      this.Controls.Add(btnWrite);
      this.Controls.Add(cmbDept);
      this.Controls.Add(lblDept);
      this.Controls.Add(lblStatus);
      this.Controls.Add(tagIDLabel);
      this.Controls.Add(typeLabel);
      this.Controls.Add(tagIDTextBox);
      this.Controls.Add(typeTextBox);
      this.Controls.Add(panel1);
      this.Controls.Add(writePanel);
      this.Font = new System.Drawing.Font("Palatino Linotype", 8.25f, System.Drawing.FontStyle.Regular);
      this.MaximizeBox = false;
      this.Menu = mainMenu;
      this.MinimizeBox = false;
      this.Text = "IDBlue Demo App";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
      this.Load += new System.EventHandler(this.MainForm_Load);
    }
    #endregion

    /// <summary>
    /// Connecting only starts an asynchronous attempt; success or failure arrives through the
    /// activated or connect-failed events, which update the status.
    /// </summary>
    private void connectMenuItem_Click(object sender, System.EventArgs e)
    {
      if (activated == false)
      {
        // The address is read again from the stored settings on each attempt, so changes from
        // Setup take effect on the next connect.
        Device device = Utility.GetDeviceSettings();
        if (device != null)
          edriver.Device = device.AddressStr;
        else
        {
          MessageBox.Show("No device selected.");
          return;
        }
        try
        {
          lblStatus.Text = "Connecting to " + device.Name;
          edriver.BeginConnection();
        }
        catch (Exception ibx)
        {
          MessageBox.Show(ibx.Message);
        }
        return;
      }
      else
      {
        // On disconnect the UI is updated here, and writing and image changes are disabled until
        // the next read.
        edriver.Disconnect();
        activated = false;
        connectMenuItem.Text = "Connect";

        this.lblStatus.Text = "Disconnected";
        this.btnWrite.Enabled = false;
        this.mnuToolsChangeImage.Enabled = false;
      }
    }

    private void exitMenuItem_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    private void setupMenuItem_Click(object sender, System.EventArgs e)
    {
      ConfigForm configForm = new ConfigForm(edriver);
      configForm.ShowDialog();
    }

    private void mnuHelpAbout_Click(object sender, System.EventArgs e)
    {
      HelpAboutForm helpAbout = new HelpAboutForm();
      helpAbout.ShowDialog();
    }

    private void bChangeImage_Click(object sender, System.EventArgs e)
    {
      GetNewImage();
    }

    private void mnuToolsClearTag_Click(object sender, System.EventArgs e)
    {
      accessMode = AMode.CLEAR;
      DisplayCancelScreen();
    }

    private void mnuToolsChangeImage_Click(object sender, System.EventArgs e)
    {
      GetNewImage();
    }

    /// <summary>
    /// Auto-connect is turned off before disconnecting, and the driver is disposed whether or not
    /// it was connected.
    /// </summary>
    private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (activated == true)
      {
        edriver.AutoConnect(false);
        edriver.Disconnect();
      }

      Cleanup();
    }

    /// <summary>
    /// Writing needs non-empty type text and a selected department; only then does the form wait
    /// for the reader's button.
    /// </summary>
    private void btnWrite_Click(object sender, System.EventArgs e)
    {
      if (typeTextBox.Text == "")
      {
        MessageBox.Show("Please fill screen with data before writing.");
        return;
      }
      else if (cmbDept.SelectedIndex == -1)
      {
        MessageBox.Show("Please select a department");
        return;
      }

      accessMode = AMode.WRITE;
      edriver.BeginButtonPress();

      DisplayCancelScreen();
    }

    private void btnRead_Click(object sender, System.EventArgs e)
    {
      accessMode = AMode.READ;
    }

    /// <summary>
    /// Cancelling a write or clear wait returns to read mode, which starts a new async read when
    /// connected.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
      accessMode = AMode.READ;
      this.btnClear.Enabled = true;
      ClearCancelScreen();
    }

    /// <summary>
    /// Only the screen is reset; nothing is written to the tag.
    /// </summary>
    private void btnClear_Click(object sender, System.EventArgs e)
    {
      //Clear the screen.
      lblQuestionMark.Visible = true;
      typeTextBox.Text = "";
      cmbDept.SelectedIndex = -1;
      tagIDTextBox.Text = "";
      btnWrite.Enabled = false;
      mnuToolsChangeImage.Enabled = false;
    }

    /// <summary>
    /// The chosen file name loses its ".bmp" extension and is cut to at most four characters:
    /// "lamp1.bmp" becomes "lamp1", then "lamp", so SetImage looks for "lamp.bmp".
    /// </summary>
    private void GetNewImage()
    {
      ImageSelector imageSelector = new ImageSelector(imagePath);
      if (imageSelector.ShowDialog() == DialogResult.OK)
      {
        string filename = imageSelector.ImageFileName;
        if (filename.IndexOf(".bmp") != -1)
          filename = filename.Substring(0, filename.IndexOf(".bmp"));

        string tempFilename = filename.Substring(0, Math.Min(filename.Length, 4));
        SetImage(tempFilename);
      }
      imageSelector.Close();
    }

    private void SetImage(string filename)
    {
      // The name is kept even if no file exists, so a later write still stores it on the tag.
      currentImageName = filename;
      // Path.Combine, since a picture is opened natively, where no backslash is mapped.
      string fullPath = Path.Combine(imagePath, filename + ".bmp");
      // An empty or null name, or a missing file, hides the picture and shows the "?" label in its
      // place.
      if (filename == "" || filename == null || !File.Exists(fullPath))
      {
        assetPictureBox.Image = null;
        assetPictureBox.Visible = false;
        lblQuestionMark.Visible = true;
      }
      else
      {
        assetPictureBox.Image = new Bitmap(fullPath);
        assetPictureBox.Visible = true;
        lblQuestionMark.Visible = false;
        assetPictureBox.Refresh();
      }
    }

    /// <summary>
    /// Hides the data fields and shows the waiting panel with Cancel while a write or clear waits
    /// for a button press; ClearCancelScreen undoes exactly these changes.
    /// </summary>
    public void DisplayCancelScreen()
    {
      typeLabel.Visible = false;
      typeTextBox.Visible = false;
      tagIDLabel.Visible = false;
      tagIDTextBox.Visible = false;
      lblDept.Visible = false;
      cmbDept.Visible = false;
      btnWrite.Visible = false;
      mnuToolsChangeImage.Enabled = false;
      btnClear.Visible = false;
      lblStatus.Visible = false;

      writePanel.Visible = true;
      lblWritingMessage.Visible = true;
      btnCancel.Visible = true;
    }

    /// <summary>
    /// Besides restoring the fields, this always shows the Write button and enables Change Image,
    /// whatever their state was before the wait.
    /// </summary>
    public void ClearCancelScreen()
    {
      writePanel.Visible = false;
      lblWritingMessage.Visible = false;
      btnCancel.Visible = false;

      typeLabel.Visible = true;
      typeTextBox.Visible = true;
      tagIDLabel.Visible = true;
      tagIDTextBox.Visible = true;
      lblDept.Visible = true;
      cmbDept.Visible = true;
      btnWrite.Visible = true;
      mnuToolsChangeImage.Enabled = true;
      btnClear.Visible = true;
      lblStatus.Visible = true;
    }

    /// <summary>
    /// Binds the Windows CE PlaySound export with a byte array as the sound argument, which
    /// PlaySound below plays from memory.
    /// </summary>
    [DllImportAttribute("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
    private static extern int WCE_PlaySoundBytes(byte[] szSound, IntPtr hMod, int flags);

    public enum Flags
    {
      SND_SYNC = 0x0000, /* play synchronously (default) */
      SND_ASYNC = 0x0001, /* play asynchronously */
      SND_NODEFAULT = 0x0002, /* do not use default sound */
      SND_MEMORY = 0x0004, /* lpSound points to a memory file */
      SND_LOOP = 0x0008, /* loop the sound until next sndPlaySound */
      SND_NOSTOP = 0x0010, /* don't stop any currently playing sound */
      SND_NOWAIT = 0x00002000, /* don't wait if the driver is busy */
      SND_ALIAS = 0x00010000, /* name is a registry alias */
      SND_ALIAS_ID = 0x00110000, /* alias is a predefined ID */
      SND_FILENAME = 0x00020000, /* name is file name */
      SND_RESOURCE = 0x00040004,  /* name is resource name or atom */
    }

    /// <summary>
    /// Reads the whole wave file into memory and plays it from the buffer. SND_SYNC | SND_MEMORY
    /// gives flags 0x0004, so the call waits for the sound to finish while the buffer is in use.
    /// Any failure here is ignored and no sound plays.
    /// </summary>
    private void PlaySound()
    {
      try
      {
        FileStream fStream = new FileStream(@"\Windows\Default.wav", FileMode.Open, FileAccess.Read);
        byte[] bBuffer = new byte[fStream.Length];
        fStream.Read(bBuffer, 0, (int)fStream.Length);
        fStream.Close();
        WCE_PlaySoundBytes(bBuffer,
          IntPtr.Zero,
          (int)(Flags.SND_SYNC | Flags.SND_MEMORY));
      }
      catch (Exception) { }

    }


  }
}
