/*
 * Drives the handheld Manager's window against one simulated reader, using the same Ui helpers as
 * the desktop tests. The extern alias gives that program's assembly its own root, written
 * PocketManager:: where its MainForm is built. The fixture publishes the simulator's endpoint,
 * shows the form, and every test instance connects through the Connect tab's search. WriteIbf
 * builds firmware files for these tests and for the desktop firmware tests. Tests change the
 * simulator's store, name, clock and defaults, which later tests in the class share.
 */
extern alias PocketManager;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ReaderSimulator;
using Xunit;

namespace Tests
{
    /// <summary>The Pocket PC Manager's window with a simulated reader in Bluetooth range.</summary>
    public sealed class PocketManagerFixture : IDisposable
    {
        public const string Address = "00:11:22:33:44:88";
        // The Manager connects with PIN 0000.
        public readonly SimulatedReader Sim = new SimulatedReader("Pocket Dock", "0000");
        public readonly Form Form;

        public PocketManagerFixture()
        {
            // Only this reader is published, so the search in Connect expects exactly one entry.
            Environment.SetEnvironmentVariable("BM_DLL_READERS", Address + "=" + Sim.Start(0));
            Form = Ui.Run(() => { Form f = new PocketManager::IDBlueDemo.MainForm(); f.Show(); return f; });
        }

        public bool Connected
        {
            // Reads the form's ActivationState member by name and compares its text with
            // "Connected".
            get { return Ui.Run(() => Ui.Get(Form, "ActivationState").ToString() == "Connected"); }
        }

        /// <summary>Searches, picks the reader from the list and connects, as on the Connect tab.</summary>
        public void Connect()
        {
            if (Connected) return;
            Ui.Click(Form, "btnToggleSearch_Click");
            Assert.True(Ui.WaitFor(() => Ui.Control<ListBox>(Form, "lstDeviceBox").Items.Count == 1));
            Ui.Run(() => Ui.Control<ListBox>(Form, "lstDeviceBox").SelectedIndex = 0);
            Ui.Click(Form, "btnConnectDevice_Click");
            // Connecting ends once the status shows the settings have been read, so the tests can
            // rely on the name and PIN fields being filled.
            Assert.True(Ui.WaitFor(() => Ui.Control<Label>(Form, "lblStatus").Text == "Retrieved settings"));
        }

        public void Dispose()
        {
            // The form is closed without disconnecting first.
            Ui.Run(() => Form.Close());
            Sim.Dispose();
        }
    }

    public class PocketManagerTests : IClassFixture<PocketManagerFixture>
    {
        readonly PocketManagerFixture f;
        readonly Form form;

        public PocketManagerTests(PocketManagerFixture fixture)
        {
            f = fixture;
            form = fixture.Form;
            f.Connect();
        }

        string Text(string control)
        {
            return Ui.Run(() => Ui.Control<Control>(form, control).Text);
        }

        void SetText(string control, string text)
        {
            Ui.Run(() => Ui.Control<Control>(form, control).Text = text);
        }

        [Fact]
        public void Connecting_shows_the_reader_name_and_pin()
        {
            Assert.Equal(f.Sim.Name, Text("txtName"));
            Assert.Equal("0000", Text("txtPin"));
        }

        [Fact]
        public void Tag_store_is_counted_listed_and_cleared()
        {
            // The store is cleared first so that the count is exactly the two entries added here.
            f.Sim.Store.Clear();
            f.Sim.Store.Add(new StoredTag { Time = DateTime.Now, Uid = new byte[] { 0xE0, 4, 1, 0, 1, 2, 3, 4 }, Type = 1 });
            f.Sim.Store.Add(new StoredTag { Time = DateTime.Now, Uid = new byte[] { 0xE0, 4, 1, 0, 1, 2, 3, 5 }, Type = 1 });
            Ui.Click(form, "btnGetEntryCount_Click");
            Assert.Equal("2", Text("txtEntryCount"));
            Ui.Post(() => Ui.Call(form, "btnGetEntries_Click", null, EventArgs.Empty));
            Assert.Equal("Retrieved all the tags.", Ui.DismissMessageBox());
            // Subitem 1 of the second row is the second UID as hex.
            Assert.Equal("E004010001020305", Ui.Run(() => Ui.Control<ListView>(form, "entryView").Items[1].SubItems[1].Text));
            Ui.Post(() => Ui.Call(form, "btnClearEntries_Click", null, EventArgs.Empty));
            Assert.Equal("Tags cleared.", Ui.DismissMessageBox());
            Assert.Empty(f.Sim.Store);
        }

        [Fact]
        public void Settings_are_applied_refreshed_and_defaulted()
        {
            SetText("txtName", "Shelf 3");
            Ui.Click(form, "btnApply_Click");
            Assert.Equal("Shelf 3", f.Sim.Name);
            // Emptying the field shows that Refresh fills it from the reader again.
            SetText("txtName", "");
            Ui.Click(form, "btnRefresh_Click");
            Assert.Equal("Shelf 3", Text("txtName"));
            // Defaults fills in the default name, but it is not applied to the reader here.
            Ui.Click(form, "btnDefaults_Click");
            Assert.Equal("IDBlue", Text("txtName"));
        }

        [Fact]
        public void Reader_clock_is_set_from_the_handheld_and_read()
        {
            // The simulator's clock runs 400 days behind, so a correct result can only come from
            // the update.
            f.Sim.ClockOffset = TimeSpan.FromDays(-400);
            Ui.Post(() => Ui.Call(form, "btnUpdateToIDBlue_Click", null, EventArgs.Empty));
            Assert.StartsWith("The time which will be set", Ui.DismissMessageBox(DialogResult.Yes));
            // Allows up to one minute between the reader's clock and the handheld's.
            Assert.True(Ui.WaitFor(() => Math.Abs((f.Sim.Clock - DateTime.Now).TotalMinutes) < 1));
            SetText("txtDate", "");
            Ui.Click(form, "btnGetIDBlueTime_Click");
            Assert.StartsWith(DateTime.Now.ToShortDateString(), Text("txtDate"));
            // System Time starts the control panel, which this machine does not have.
            Assert.False((bool)Ui.Run(() => Ui.Call(form, "CreateProcess", "ctlpnl.exe", "cplmain.cpl,16,0", null)));
        }

        [Fact]
        public void Configuration_is_refreshed_applied_and_checked()
        {
            Ui.Post(() => Ui.Call(form, "btnConfigRefresh_Click", null, EventArgs.Empty));
            Assert.Equal("Loaded configuration.", Ui.DismissMessageBox());
            Assert.Equal(f.Sim.Session.DevTimeout.ToString(), Text("txtDevTimeout"));
            SetText("txtOpTimeout", "300");
            Ui.Post(() => Ui.Call(form, "btnConfigApply_Click", null, EventArgs.Empty));
            // The operation timeout of 300 is refused, since every timeout has to be under 255.
            Assert.Equal("All timeout numbers must be less than 255", Ui.DismissMessageBox());

            SetText("txtOpTimeout", "6");
            Ui.Run(() => Ui.Control<ComboBox>(form, "cbDisOpMode").SelectedIndex = 1);
            Ui.Post(() => Ui.Call(form, "btnConfigApply_Click", null, EventArgs.Empty));
            Assert.Equal("New configuration is set.", Ui.DismissMessageBox());
            Assert.Equal(6, f.Sim.Defaults.OpTimeout);
            // Index 1 of the disconnected-mode list is stored as 1 in the reader's defaults.
            Assert.Equal(1, f.Sim.Defaults.DisconnectedMode);
            Ui.Click(form, "btnConfigDefaults_Click");
            // Defaults puts the operation timeout back to 4 on the form.
            Assert.Equal("4", Text("txtOpTimeout"));
        }

        /// <summary>An .ibf file: an extended-address record, then 32 bytes at 0x0100 (page 1), for the given hardware and version.</summary>
        internal static string WriteIbf(int hardware, Version version, string hex = null)
        {
            // One data record: 0x20 bytes at address 0x0100, record type 00.
            StringBuilder line = new StringBuilder(":20010000");
            // The checksum covers the count and the address bytes; the address's low byte and the
            // type are 0 and add nothing.
            int sum = 0x20 + 0x01;
            // The data bytes run 0xA0 to 0xBF, so byte 5 is 0xA5 (checked after uploads).
            for (int i = 0; i < 32; i++) { line.Append((0xA0 + i).ToString("X2")); sum += 0xA0 + i; }
            // Two's complement of the low byte: 32 × 0xA0 + (0 + … + 31) + 0x21 = 5649 = 0x1611,
            // so the checksum is 0xEF.
            line.Append(((-sum) & 0xFF).ToString("X2"));
            // A new name in the temp folder for each call, so files from different tests never
            // overwrite each other.
            string path = Path.Combine(Path.GetTempPath(), "fw" + Guid.NewGuid().ToString("N") + ".ibf");
            // A non-null hex replaces all of the HexData; otherwise the extended-address record,
            // the data record and the end-of-file record are joined with newlines.
            File.WriteAllText(path, "<IDBlueFirmware><HexData>" + (hex ?? ":020000040000FA\n" + line + "\n:00000001FF") + "</HexData><HardwareVersion>" + hardware +
                "</HardwareVersion><MajorVersion>" + version.Major + "</MajorVersion><MinorVersion>" + (version.Minor << 8 | version.Build) +
                "</MinorVersion></IDBlueFirmware>");
            return path;
        }

        void LoadFirmware(string path)
        {
            // Posted, because the handler opens a file dialog that ChooseFile answers.
            Ui.Post(() => Ui.Call(form, "btnSelectFirmware_Click", null, EventArgs.Empty));
            Ui.ChooseFile(path);
        }

        [Fact]
        public void Firmware_is_loaded_and_uploaded()
        {
            LoadFirmware(WriteIbf(f.Sim.HardwareVersion, f.Sim.Firmware));
            Assert.True(Ui.WaitFor(() => Ui.Control<Control>(form, "txtFirmwareRevision").Text == f.Sim.Firmware.ToString()));
            int uploads = f.Sim.FirmwareUploads;
            Ui.Click(form, "btnUploadFirmware_Click");
            // Up to 20 seconds are allowed for the upload.
            Assert.True(Ui.WaitFor(() => Text("lblStatus") == "Firmware updated successfully", 20000));
            Assert.Equal(uploads + 1, f.Sim.FirmwareUploads);
            Assert.Equal(0xA5, f.Sim.FirmwarePages[1][5]);
            // The extended-address record holds no firmware bytes: page 0 stays as it was.
            Assert.False(f.Sim.FirmwarePages.ContainsKey(0));
            // The link is gone after the update, and the rest of this test relies on that.
            Assert.True(Ui.WaitFor(() => !f.Connected));

            // Upload again with the link gone: refused, and Load and Upload can be used again.
            Ui.Post(() => Ui.Call(form, "btnUploadFirmware_Click", null, EventArgs.Empty));
            Assert.StartsWith("Error: ", Ui.DismissMessageBox());
            // After the refused upload both buttons are enabled again, so another file can be
            // loaded and uploaded.
            Assert.True(Ui.Run(() => Ui.Control<Button>(form, "btnSelectFirmware").Enabled && Ui.Control<Button>(form, "btnUploadFirmware").Enabled));
        }

        [Fact]
        public void Firmware_that_does_not_fit_or_is_older_is_refused()
        {
            LoadFirmware(WriteIbf(1, f.Sim.Firmware, ":2001"));
            // The HexData is only ":2001", a record cut short, so loading the file shows an error.
            Assert.NotNull(Ui.DismissMessageBox());

            LoadFirmware(WriteIbf(f.Sim.HardwareVersion + 1, f.Sim.Firmware));
            Assert.True(Ui.WaitFor(() => Text("txtHardwareRevision") == (f.Sim.HardwareVersion + 1).ToString()));
            Ui.Post(() => Ui.Call(form, "btnUploadFirmware_Click", null, EventArgs.Empty));
            // Answering No to the compatibility question leaves Upload enabled, with nothing
            // uploaded.
            Assert.StartsWith("This firmware may be incompatible", Ui.DismissMessageBox(DialogResult.No));
            Assert.True(Ui.Run(() => Ui.Control<Button>(form, "btnUploadFirmware").Enabled));

            // Older than the reader's 2.1.5: the question comes, and No uploads nothing.
            LoadFirmware(WriteIbf(f.Sim.HardwareVersion, new Version(2, 1, 4)));
            Assert.True(Ui.WaitFor(() => Text("txtFirmwareRevision") == "2.1.4"));
            int uploads = f.Sim.FirmwareUploads;
            Ui.Post(() => Ui.Call(form, "btnUploadFirmware_Click", null, EventArgs.Empty));
            Assert.StartsWith("The firmware on the device is newer", Ui.DismissMessageBox(DialogResult.No));
            Assert.True(Ui.Run(() => Ui.Control<Button>(form, "btnUploadFirmware").Enabled));
            Assert.Equal(uploads, f.Sim.FirmwareUploads);
            Assert.True(f.Connected);
        }
    }
}
