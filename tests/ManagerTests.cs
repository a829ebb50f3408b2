/*
 * Drives the desktop Manager's main window through the Ui helpers, against two simulated readers,
 * with xUnit. ManagerFixture gives the process a fresh config folder and tells the stack where the
 * simulators listen before it builds and shows MainForm. Every test instance reconnects in its
 * constructor, because some tests leave the Manager disconnected. All tests share one form, one
 * store and one simulator pair, so a test that changes the device list, a checkbox, the protocol
 * or simulator flags either depends on that or restores it. In these tests Ui.Post always comes
 * before a step that waits for or answers the dialog the posted handler opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalsavex.Manager;
using Jalsavex.Manager.Data;
using MivoTix.WinControls.HexEditor;
using ReaderSimulator;
using Xunit;

namespace Tests
{
    /// <summary>The desktop Manager's main window, its store in a folder of its own, with two simulated readers in range.</summary>
    public sealed class ManagerFixture : IDisposable
    {
        /// <summary>
        /// Address is expected to be the first device listed after a search (see
        /// My_devices_are_found...), and Address2 the second.
        /// </summary>
        public const string Address = "00:11:22:33:44:99", Address2 = "00:11:22:33:44:9A";
        /// <summary>
        /// Both readers use the PIN 0000.
        /// </summary>
        public readonly SimulatedReader Sim = new SimulatedReader("Desk Reader", "0000"), Sim2 = new SimulatedReader("Second Reader", "0000");
        public readonly Form Form;

        public ManagerFixture()
        {
            // Gives each fixture a config folder of its own under the temp path, so the store
            // files the tests read (Devices.xml, DemoSettings.xml) start from nothing.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "manager" + Guid.NewGuid().ToString("N")));
            // Maps each address to what its simulator's Start returns, comma-separated, before
            // MainForm exists, so a search finds exactly these two readers (Connect waits for a
            // count of 2).
            Environment.SetEnvironmentVariable("BM_DLL_READERS", Address + "=" + Sim.Start(0) + "," + Address2 + "=" + Sim2.Start(0));
            // The asset demo's pictures lie beside the program, here the test host.
            foreach (string image in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images")))
                File.Copy(image, Path.Combine(Registry.ImagePath, Path.GetFileName(image)), true);
            // The form is created and shown inside Ui.Run, and the same instance is returned for
            // every test in the class.
            Form = Ui.Run(() => { Form f = new MainForm(); f.Show(); return f; });
        }

        public bool Connected
        {
            // Reads the Registry singleton's connection state through Ui.Run, like every other
            // access to Manager state in these tests.
            get { return Ui.Run(() => Registry.GetInstance().Connected); }
        }

        /// <summary>Finds the readers with My Devices' search, selects the first and connects.</summary>
        public void Connect()
        {
            // Connecting twice is avoided because every test constructor calls this.
            if (Connected) return;
            ListView devices = Ui.Control<ListView>(Form, "lvDevices");
            // The device list survives between tests, so a search runs only when it is empty, for
            // example after the removal test has removed both readers.
            if (Ui.Run(() => devices.Items.Count) == 0)
            {
                Ui.Click(Form, "btnSearch_Click");
                Assert.True(Ui.WaitFor(() => devices.Items.Count == 2));
            }
            // Item 0 is the Desk Reader, so every test starts on Sim and not on Sim2.
            Ui.Run(() => devices.Items[0].Selected = true);
            Ui.Click(Form, "btnConnect_Click");
            Assert.True(Ui.WaitFor(() => Registry.GetInstance().Connected), "the Manager did not connect");
        }

        /// <summary>The stack's link is the process's one: it is dropped before the next fixture connects.</summary>
        public void Dispose()
        {
            // Disconnecting and waiting come before the form closes and the simulators stop, so
            // the next fixture finds the link free; the wait's result is ignored here.
            Ui.Run(() => Registry.GetInstance().Disconnect());
            Ui.WaitFor(() => !Registry.GetInstance().Connected);
            Ui.Run(() => Form.Close());
            Sim.Dispose();
            Sim2.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates a new instance for each test but shares one ManagerFixture, so the constructor
    /// reconnects whatever the last test left.
    /// </summary>
    public class ManagerTests : IClassFixture<ManagerFixture>
    {
        /// <summary>
        /// Six ids that differ only in their last byte, so a write can be aimed at one tag and
        /// checked not to reach another.
        /// </summary>
        static readonly byte[] TagA = Tag(1), TagB = Tag(2), TagC = Tag(3), TagD = Tag(4), TagE = Tag(5), TagF = Tag(6);
        readonly ManagerFixture f;
        readonly Form form;

        static byte[] Tag(byte n)
        {
            // Tag(4) gives the bytes shown on screen as "E00401000000B704".
            return new byte[] { 0xE0, 4, 1, 0, 0, 0, 0xB7, n };
        }

        public ManagerTests(ManagerFixture fixture)
        {
            f = fixture;
            form = fixture.Form;
            f.Connect();
        }

        /// <summary>
        /// Passes the named button as the sender of screenButton_Click, as a click on it would,
        /// then looks the screen up by its control name.
        /// </summary>
        Control Screen(string name, string button)
        {
            Ui.Run(() => Ui.Call(form, "screenButton_Click", Ui.Control<Button>(form, button), EventArgs.Empty));
            return Ui.Control<Control>(form, name);
        }

        static string Text(Control screen, string control)
        {
            return Ui.Run(() => Ui.Control<Control>(screen, control).Text);
        }

        /// <summary>What the shared progress form shows.</summary>
        static string Progress()
        {
            // Reads the singleton progress form's text box; the tests wait for phrases such as
            // "Done." or "Stopping." to show up in it.
            return Ui.Run(() => Ui.Control<RichTextBox>(Jalsavex.Manager.Controls.MasterProgressForm.Instance, "txtUpdateInfo").Text);
        }

        /// <summary>Puts a tag in the field (the same tag each time for an id) and pulls the trigger.</summary>
        SimulatedTag Press(byte[] id)
        {
            // The second argument, 1, is the value that Session.Protocol takes for ISO15693 (see
            // the protocol test); Tag-it tags are presented with 2.
            SimulatedTag tag = f.Sim.PresentTag(id, 1);
            f.Sim.PressTrigger();
            return tag;
        }

        /// <summary>Picks the asset demo's picture in its Change Image dialog.</summary>
        static void ChooseAsset(Control screen, string id)
        {
            // Posted, because the handler shows the Change Image dialog modally and WaitForForm
            // has to find it while it is open.
            Ui.Post(() => Ui.Call(screen, "btnChangeImage_Click", null, EventArgs.Empty));
            Form images = Ui.WaitForForm("ChangeImageForm");
            Ui.Run(() =>
            {
                ListBox list = Ui.Control<ListBox>(images, "lstAssets");
                // Picks the item whose ToString equals the id; First throws if the dialog does not
                // list it.
                list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == id);
            });
            Ui.Answer(images, DialogResult.OK);
        }

        /// <summary>Types hex digits into the tag screen's editor at a byte.</summary>
        static void Edit(Control screen, int index, string digits)
        {
            HexEdit hex = Ui.Control<HexEdit>(screen, "hexEdit");
            Ui.Run(() =>
            {
                // The caret is a byte index in the editor, and blocks are 4 bytes long: index 48
                // is byte 0 of block 12, and 60 is byte 0 of block 15.
                hex.CaretPosition = index;
                // Each character goes through OnKeyPress as if it were typed, so two hex digits
                // replace one byte.
                foreach (char c in digits) Ui.Call(hex, "OnKeyPress", new KeyPressEventArgs(c));
            });
        }

        [Fact]
        public void My_devices_are_found_kept_in_the_store_and_removed()
        {
            ListView devices = Ui.Control<ListView>(form, "lvDevices");
            string file = Registry.PersistentStorePath + "Devices.xml";
            // Depends on the fixture's search listing the Desk Reader first, with its name and
            // address as the subitems.
            Assert.Equal(new[] { "Desk Reader", ManagerFixture.Address }, Ui.Run(() => devices.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()));
            Assert.Contains("<BDAddr>" + ManagerFixture.Address + "</BDAddr>", File.ReadAllText(file));

            // Two readers were found, so removing the selected first item twice empties the list,
            // which the next test's Connect has to search again for.
            for (int i = 0; i < 2; i++)
            {
                Ui.Run(() => devices.Items[0].Selected = true);
                Ui.Click(form, "btnRemove_Click");
            }
            Assert.Equal(0, Ui.Run(() => devices.Items.Count));
            Assert.DoesNotContain("BDAddr", File.ReadAllText(file));
            // Removing the selected device also clears the Registry's SelectedDevice, which is why
            // connecting below asks for one.
            Assert.Null(Ui.Run(() => Registry.GetInstance().SelectedDevice));

            // Connecting now asks for a device.
            Ui.Run(() => Registry.GetInstance().Disconnect());
            Assert.True(Ui.WaitFor(() => !Registry.GetInstance().Connected));
            // Posted, because with no device selected btnConnect_Click shows a modal MessageForm,
            // whose text DismissForm returns.
            Ui.Post(() => Ui.Call(form, "btnConnect_Click", null, EventArgs.Empty));
            Assert.Equal("Please select a device from 'My Devices'.", Ui.DismissForm("MessageForm"));
        }

        [Fact]
        public void Connect_shows_the_reader_and_the_button_disconnects()
        {
            Assert.Equal("Connected to Desk Reader (" + ManagerFixture.Address + ")", Text(form, "lblStatus"));
            Assert.Equal("Disconnect", Text(form, "btnConnect"));
            // While connected, the same button disconnects.
            Ui.Click(form, "btnConnect_Click");
            Assert.True(Ui.WaitFor(() => Text(form, "lblStatus") == "Disconnected"));
            Assert.Equal("Connect", Text(form, "btnConnect"));

            // With Auto-connect the stack makes the connection, to a reader never connected to
            // before; disconnecting turns it off again.
            ListView devices = Ui.Control<ListView>(form, "lvDevices");
            // Item 1 is the Second Reader, which has not been connected to before.
            Ui.Run(() => { devices.Items[1].Selected = true; Ui.Control<CheckBox>(form, "chkAutoconnect").Checked = true; });
            Ui.Click(form, "btnConnect_Click");
            Assert.True(Ui.WaitFor(() => Text(form, "btnConnect") == "Disconnect"));
            // Only Sim2 is connected, which shows the connection followed the selection and not
            // the earlier link.
            Assert.True(f.Sim2.Connected && !f.Sim.Connected);
            Ui.Click(form, "btnConnect_Click");
            Assert.True(Ui.WaitFor(() => !f.Connected));
            // Restores item 0 and turns Auto-connect off so that later tests connect to the Desk
            // Reader as before.
            Ui.Run(() => { devices.Items[0].Selected = true; Ui.Control<CheckBox>(form, "chkAutoconnect").Checked = false; });
            Assert.False(Ui.Run(() => Registry.GetInstance().Autoconnect));
        }

        [Fact]
        public void Firmware_version_is_read_and_a_file_is_loaded_and_uploaded()
        {
            Control screen = Screen("firmwareControl", "btnFirmware");
            Ui.Click(screen, "btnRetrieveVersion_Click");
            // These are the simulator's values; the refused-firmware test relies on the hardware
            // value 3 (it expects 4 for HardwareVersion + 1).
            Assert.Equal("2.1.5", Text(screen, "txtFirmwareVersion"));
            Assert.Equal("3", Text(screen, "txtHardwareVersion"));

            Ui.Post(() => Ui.Call(screen, "btnBrowse_Click", null, EventArgs.Empty));
            // An .ibf built for the reader's own hardware and version, so neither the hardware
            // question nor the version question comes up.
            Ui.ChooseFile(PocketManagerTests.WriteIbf(f.Sim.HardwareVersion, f.Sim.Firmware));
            Assert.True(Ui.WaitFor(() => Text(screen, "txtFileFirmwareVersion") == "2.1.5"));

            // Counted before the upload, because other tests in this class also upload.
            int uploads = f.Sim.FirmwareUploads;
            // The update runs on a worker thread: as under a debugger, a control it touched would throw.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                Ui.Post(() => Ui.Call(screen, "button1_Click", null, EventArgs.Empty));
                Assert.StartsWith("Update the device's firmware now?", Ui.DismissMessageBox(DialogResult.Yes));
                // Up to 20 seconds are allowed for the upload.
                Assert.True(Ui.WaitFor(() => f.Sim.FirmwareUploads == uploads + 1, 20000), "the firmware was not uploaded");
                // The file's data bytes are 0xA0 + i from address 0x0100, so byte 5 of page 1 is
                // 0xA5.
                Assert.Equal(0xA5, f.Sim.FirmwarePages[1][5]);
                // The Manager is disconnected after the update; the next test's constructor
                // reconnects.
                Assert.True(Ui.WaitFor(() => !f.Connected));
                Assert.Equal(100, Ui.Run(() => Ui.Control<ProgressBar>(screen, "progressFirmware").Value));
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void A_failed_firmware_update_is_reported_and_the_reader_answers_again()
        {
            Control screen = Screen("firmwareControl", "btnFirmware");
            Ui.Post(() => Ui.Call(screen, "btnBrowse_Click", null, EventArgs.Empty));
            Ui.ChooseFile(PocketManagerTests.WriteIbf(f.Sim.HardwareVersion, f.Sim.Firmware));
            Assert.True(Ui.WaitFor(() => Text(screen, "txtFileFirmwareVersion") == "2.1.5"));
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                // A reader that does not answer the bootloader's start.
                f.Sim.NoBootloader = true;
                Ui.Post(() => Ui.Call(screen, "button1_Click", null, EventArgs.Empty));
                Ui.DismissMessageBox(DialogResult.Yes);
                Assert.Equal("Error: The device did not answer.", Ui.DismissForm("MessageForm"));
                f.Sim.NoBootloader = false;
                // A changed version shows that Retrieve Version gets a fresh answer from the
                // reader after the failed update and not a value cached earlier.
                f.Sim.Firmware = new Version(2, 1, 6);
                Ui.Click(screen, "btnRetrieveVersion_Click");
                Assert.Equal("2.1.6", Text(screen, "txtFirmwareVersion"));

                // A reader whose flash refuses every page.
                f.Sim.Firmware = new Version(2, 1, 5);
                // This time every page write fails, and the update gives up with "Too many
                // errors".
                f.Sim.FlashFails = true;
                Ui.Post(() => Ui.Call(screen, "button1_Click", null, EventArgs.Empty));
                Ui.DismissMessageBox(DialogResult.Yes);
                Assert.Equal("Error: Too many errors occured during update process", Ui.DismissForm("MessageForm"));
            }
            finally
            {
                // Restores the simulator, including its 2.1.5 version, even when an assertion
                // fails, since the fixture's reader is shared with later tests.
                f.Sim.NoBootloader = f.Sim.FlashFails = false;
                f.Sim.Firmware = new Version(2, 1, 5);
                Control.CheckForIllegalCrossThreadCalls = false;
            }
            // The reader stays in its bootloader until the link goes; the Manager connects to it again.
            Ui.Run(() => Registry.GetInstance().Disconnect());
            Assert.True(Ui.WaitFor(() => !f.Connected));
            f.Connect();
            Ui.Click(screen, "btnRetrieveVersion_Click");
            Assert.Equal("2.1.5", Text(screen, "txtFirmwareVersion"));
        }

        [Fact]
        public void Firmware_that_is_bad_older_or_for_other_hardware_is_refused()
        {
            Control screen = Screen("firmwareControl", "btnFirmware");
            Ui.Post(() => Ui.Call(screen, "btnBrowse_Click", null, EventArgs.Empty));
            // The HexData is only ":2001", a record cut short, so loading the file shows an error
            // MessageForm.
            Ui.ChooseFile(PocketManagerTests.WriteIbf(1, f.Sim.Firmware, ":2001"));
            Assert.NotNull(Ui.DismissForm("MessageForm"));

            Ui.Post(() => Ui.Call(screen, "btnBrowse_Click", null, EventArgs.Empty));
            Ui.ChooseFile(PocketManagerTests.WriteIbf(f.Sim.HardwareVersion + 1, f.Sim.Firmware));
            // Hardware 3 + 1; the file loads, and the check happens only when the upload starts.
            Assert.True(Ui.WaitFor(() => Text(screen, "txtFileHardwareVersion") == "4"));
            int uploads = f.Sim.FirmwareUploads;
            Ui.Post(() => Ui.Call(screen, "button1_Click", null, EventArgs.Empty));
            Ui.DismissMessageBox(DialogResult.Yes);
            // Answering No to the hardware question ends the update with the error form and
            // uploads nothing.
            Assert.StartsWith("This firmware file was made for another hardware", Ui.DismissMessageBox(DialogResult.No));
            Assert.Equal("Error: Firmware file contains incompatible hardware version", Ui.DismissForm("MessageForm"));

            // Older than the reader's 2.1.5: the question comes, and No uploads nothing.
            Ui.Post(() => Ui.Call(screen, "btnBrowse_Click", null, EventArgs.Empty));
            Ui.ChooseFile(PocketManagerTests.WriteIbf(f.Sim.HardwareVersion, new Version(2, 0, 9)));
            Assert.True(Ui.WaitFor(() => Text(screen, "txtFileFirmwareVersion") == "2.0.9"));
            Ui.Post(() => Ui.Call(screen, "button1_Click", null, EventArgs.Empty));
            Ui.DismissMessageBox(DialogResult.Yes);
            Assert.StartsWith("The device has newer firmware", Ui.DismissMessageBox(DialogResult.No));
            Assert.Equal("Error: Firmware file contains older firmware version", Ui.DismissForm("MessageForm"));
            // Neither refusal reached the reader, and the link stayed up.
            Assert.Equal(uploads, f.Sim.FirmwareUploads);
            Assert.True(f.Connected);
        }

        [Fact]
        public void Asset_demo_settings_write_and_read_on_the_trigger()
        {
            Control screen = Screen("testControl", "btnTest");
            Ui.Post(() => Ui.Call(screen, "btnProperties_Click", null, EventArgs.Empty));
            Form settings = Ui.WaitForForm("DemoSettingsForm");
            Ui.Run(() => Ui.Control<TextBox>(settings, "txtTitle").Text = "Laptops");
            Ui.Answer(settings, DialogResult.OK);
            Assert.True(Ui.WaitFor(() => Text(screen, "lblTitle") == "Laptops"));
            // Cleanup on the screen is what leaves DemoSettings.xml with the new title, which the
            // next line checks.
            Ui.Run(() => ((Jalsavex.Manager.Controls.IControl)screen).Cleanup());
            Assert.Contains("<Device>Laptops</Device>", File.ReadAllText(Registry.PersistentStorePath + "DemoSettings.xml"));

            // A new tag is read and reported as not set up; then the screen is written to it.
            Ui.Click(screen, "btnClear_Click");
            // A tag never written to is reported as not initialized, but its id still fills
            // txtTagId.
            SimulatedTag tag = Press(TagA);
            Assert.StartsWith("This tag has not been initialized.", Ui.DismissForm("MessageForm"));
            Assert.Equal("E00401000000B701", Text(screen, "txtTagId"));
            ChooseAsset(screen, "prin");
            Ui.Run(() => { Ui.Control<TextBox>(screen, "txtField1").Text = "Laser"; Ui.Control<TextBox>(screen, "txtField2").Text = "Sales"; });
            Ui.Post(() => Ui.Call(screen, "btnWriteDemo_Click", null, EventArgs.Empty));
            // The write waits for a tag, so the same tag is presented again while WriteWaitForm is
            // open.
            Assert.NotNull(Ui.WaitForForm("WriteWaitForm"));
            Press(TagA);
            Assert.True(Ui.WaitFor(() => Progress().Contains("Done.")), Progress());
            // Block 1 holds the chosen asset id, and block 2 the first four characters of Field 1
            // ("Laser" gives "Lase").
            Assert.Equal("prin", Encoding.ASCII.GetString(tag.Blocks[1]));
            Assert.Equal("Lase", Encoding.ASCII.GetString(tag.Blocks[2]));

            // Clearing the screen before reading again shows that the fields and picture come from
            // the tag and not from the earlier input.
            Ui.Click(screen, "btnClear_Click");
            Press(TagA);
            Assert.True(Ui.WaitFor(() => Text(screen, "txtField1") == "Laser"));
            Assert.Equal("Sales", Text(screen, "txtField2"));
            Assert.NotNull(Ui.Run(() => Ui.Control<PictureBox>(screen, "pictureBox1").Image));
        }

        [Fact]
        public void Asset_demo_writes_only_to_the_tag_it_read()
        {
            Control screen = Screen("testControl", "btnTest");
            Ui.Click(screen, "btnClear_Click");
            Ui.Post(() => Ui.Call(screen, "btnWriteDemo_Click", null, EventArgs.Empty));
            // Writing before any tag has been read is refused.
            Assert.Equal("Please configure the tag before writing data.", Ui.DismissForm("MessageForm"));

            Press(TagB);
            string message = Ui.DismissForm("MessageForm");
            Assert.True(message != null && message.StartsWith("This tag has not been initialized."), message + " / " + Progress());
            ChooseAsset(screen, "desk");
            Ui.Post(() => Ui.Call(screen, "btnWriteDemo_Click", null, EventArgs.Empty));
            Assert.NotNull(Ui.WaitForForm("WriteWaitForm"));
            // Another tag is presented while the write waits for TagB, so the demo stops and
            // writes nothing.
            SimulatedTag other = Press(TagC);
            Assert.True(Ui.WaitFor(() => Progress().Contains("Stopping.")), Progress());
            Assert.Equal(new byte[4], other.Blocks[1]);
            // Presenting TagB again returns the same simulated tag, whose block 1 is still all
            // zeros.
            Assert.Equal(new byte[4], f.Sim.PresentTag(TagB, 1).Blocks[1]);
        }

        [Fact]
        public void Tag_screen_reads_edits_writes_undoes_and_clears()
        {
            Control screen = Screen("tagSetupControl", "btnTagSetup");
            SimulatedTag tag = f.Sim.PresentTag(TagD, 1);
            // Block 27 is the last of the tag's 28 blocks; the data read keeps it at bytes 108 to
            // 111 (27 × 4).
            tag.Blocks[27] = new byte[] { 1, 2, 3, 4 };
            Press(TagD);
            Assert.True(Ui.WaitFor(() => Text(screen, "txtTagID") == "E00401000000B704"));
            Assert.Equal("28", Text(screen, "txtBlockCount"));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Ui.Run(() => ((byte[])Ui.Get(screen, "Blocks")).Skip(108).ToArray()));

            Edit(screen, 48, "41");
            Ui.Run(() => Ui.Control<RadioButton>(screen, "radioWriteBlocks").Checked = true);
            // With Write selected, the trigger writes the edited buffer to the tag; byte 48 ends
            // up as block 12, byte 0.
            Press(TagD);
            Assert.True(Ui.WaitFor(() => tag.Blocks[12][0] == 0x41));
            // After a write the screen goes back to Read.
            Assert.True(Ui.WaitFor(() => Ui.Control<RadioButton>(screen, "radioReadBlocks").Checked));

            Edit(screen, 50, "ff");
            Ui.Click(screen, "btnUndo_Click");
            // Undo reverts the unsaved edit of byte 50 to the value that was read.
            Assert.Equal(0, Ui.Run(() => ((byte[])Ui.Get(screen, "Blocks"))[50]));
            Ui.Click(screen, "btnClear_Click");
            // Clear leaves a 256-byte buffer of zeros and an empty tag id.
            Assert.Equal(new byte[256], Ui.Run(() => (byte[])Ui.Get(screen, "Blocks")));
            Assert.Equal("", Text(screen, "txtTagID"));
        }

        [Fact]
        public void Tag_screen_asks_before_critical_blocks_and_refuses_another_tag()
        {
            Control screen = Screen("tagSetupControl", "btnTagSetup");
            SimulatedTag tag = Press(TagE);
            Assert.True(Ui.WaitFor(() => Text(screen, "txtTagID") == "E00401000000B705"));
            Ui.Run(() => Ui.Control<RadioButton>(screen, "radioWriteBlocks").Checked = true);
            // Byte 0 is in block 0, which brings up the critical-block question before the write.
            Edit(screen, 0, "77");
            Press(TagE);
            // Answering No writes nothing, so block 0 keeps its zeros.
            Assert.StartsWith("You have changed block data", Ui.DismissForm("YesNoForm", DialogResult.No));
            Assert.Equal(new byte[4], tag.Blocks[0]);

            // Undo drops the block 0 edit so that only the block 15 change remains for the
            // wrong-tag check.
            Ui.Click(screen, "btnUndo_Click");
            Edit(screen, 60, "42");
            // TagF was not the tag that was read, so the write is refused and neither tag's block
            // 15 changes.
            SimulatedTag other = Press(TagF);
            Assert.True(Ui.WaitFor(() => Progress().Contains("Trying to write to wrong tag.")), Progress());
            Assert.Equal(new byte[4], other.Blocks[15]);
            Assert.Equal(new byte[4], tag.Blocks[15]);
        }

        [Fact]
        public void Tag_screen_writes_to_any_tag_one_larger_than_the_data_read()
        {
            Control screen = Screen("tagSetupControl", "btnTagSetup");
            ComboBox protocol = Ui.Control<ComboBox>(Ui.Control<Control>(screen, "rfidProtocolControl1"), "cmbProtocol");
            Ui.Run(() => protocol.SelectedItem = "TAGIT");
            f.Sim.PresentTag(new byte[] { 0xA1, 0xB2, 0xC3, 0x07 }, 2);
            f.Sim.PressTrigger();
            // A Tag-it tag with 8 blocks is read, so the data on screen is 8 blocks long.
            Assert.True(Ui.WaitFor(() => Text(screen, "txtBlockCount") == "8"));
            Ui.Run(() => protocol.SelectedItem = "ISO15693");

            // 28 blocks in range, 8 blocks of data: the data is written over the tag's first blocks.
            SimulatedTag tag = f.Sim.PresentTag(Tag(7), 1);
            tag.Blocks[3] = new byte[] { 1, 2, 3, 4 };
            Ui.Run(() => { Ui.Control<CheckBox>(screen, "chkWriteToAnyTag").Checked = true; Ui.Control<RadioButton>(screen, "radioWriteBlocks").Checked = true; });
            f.Sim.PressTrigger();
            // Write-to-any-tag copies the 8 blocks read, all zeros here, over blocks 0 to 7, so
            // block 3 is cleared.
            Assert.True(Ui.WaitFor(() => tag.Blocks[3].All(b => b == 0)), Progress());
            // Turned off again so that later tag-screen tests still refuse other tags.
            Ui.Run(() => Ui.Control<CheckBox>(screen, "chkWriteToAnyTag").Checked = false);
        }

        [Fact]
        public void The_protocol_chosen_on_a_screen_is_set_on_the_reader_and_read_with()
        {
            Control screen = Screen("tagSetupControl", "btnTagSetup");
            ComboBox protocol = Ui.Control<ComboBox>(Ui.Control<Control>(screen, "rfidProtocolControl1"), "cmbProtocol");
            // ISO15693 is where the screen starts, and where the tests that change it leave it.
            Assert.Equal("ISO15693", Ui.Run(() => protocol.SelectedItem));
            Ui.Run(() => protocol.SelectedItem = "TAGIT");
            // Choosing a protocol on the screen sets it on the reader's session at once: 2 for
            // TAGIT, and 1 for ISO15693 below.
            Assert.Equal(2, f.Sim.Session.Protocol);
            // A Tag-it tag reads at once, with its 8 blocks.
            f.Sim.PresentTag(new byte[] { 0xA1, 0xB2, 0xC3, 0xD4 }, 2);
            f.Sim.PressTrigger();
            Assert.True(Ui.WaitFor(() => Text(screen, "txtTagID") == "A1B2C3D4"), Text(screen, "txtTagID"));
            Assert.Equal("8", Text(screen, "txtBlockCount"));
            Ui.Run(() => protocol.SelectedItem = "ISO15693");
            Assert.Equal(1, f.Sim.Session.Protocol);
        }
    }
}
