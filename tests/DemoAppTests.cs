/*
 * Drives the Demo App's main window through its event handlers against a simulated reader on the
 * Bluetooth method. The fixture maps the reader's address through BM_DLL_READERS and saves that
 * device as the app's settings. It then opens MainForm, invokes its connect handler and waits for
 * the form's private activated field to become true; every test shares that connected window.
 * ReadAsset is the usual first step: it clears the screen, places a tag whose four 4-byte blocks
 * hold an asset record, pulls the trigger and waits until the tag ID is shown. The write and clear
 * tests then check the blocks the app leaves on that tag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalsavex.IDBlue;
using ReaderSimulator;
using Xunit;

namespace Tests
{
    /// <summary>The Demo App's main window, set up for a simulated reader in Bluetooth range and connected.</summary>
    public sealed class DemoAppFixture : IDisposable
    {
        public const string Address = "00:11:22:33:44:77";
        // The Demo App connects with the library's default PIN.
        public readonly SimulatedReader Sim = new SimulatedReader("Asset Desk", "0000");
        public readonly Form Form;

        public DemoAppFixture()
        {
            Environment.SetEnvironmentVariable("BM_DLL_READERS", Address + "=" + Sim.Start(0));
            // The settings are saved before the form exists, so they already hold this reader's
            // name and address when connectMenuItem_Click runs.
            IDBlueDemo.Utility.SetDeviceSettings(new Device("Asset Desk", Address));
            Form = Ui.Run(() => { Form f = new IDBlueDemo.MainForm(); f.Show(); return f; });
            Ui.Click(Form, "connectMenuItem_Click");
            Assert.True(Ui.WaitFor(() => (bool)Ui.Get(Form, "activated")), "the Demo App did not connect");
        }

        public void Dispose()
        {
            Ui.Run(() => Form.Close());
            Sim.Dispose();
        }
    }

    public class DemoAppTests : IClassFixture<DemoAppFixture>
    {
        /// <summary>
        /// The two IDs differ only in the last byte, so the app sees two distinct tags.
        /// </summary>
        static readonly byte[] AssetTag = { 0xE0, 4, 1, 0, 0, 0, 0xA5, 1 }, OtherTag = { 0xE0, 4, 1, 0, 0, 0, 0xA5, 2 };
        readonly DemoAppFixture f;
        readonly Form form;

        public DemoAppTests(DemoAppFixture fixture)
        {
            f = fixture;
            form = fixture.Form;
        }

        string Text(string control)
        {
            return Ui.Run(() => Ui.Control<Control>(form, control).Text);
        }

        /// <summary>Puts an asset tag (department 2, "Laptop", picture "prin") in the field and pulls the trigger.</summary>
        SimulatedTag ReadAsset(byte[] id)
        {
            // Clearing first means the wait below can be met only by this read, not by the same ID
            // left on screen by an earlier test.
            Ui.Click(form, "btnClear_Click");
            SimulatedTag tag = f.Sim.PresentTag(id, 1);
            byte[] data = new byte[16];
            // The record as these tests use it: byte 0 holds 21, which the write test expects
            // unchanged; byte 1 holds the department number (2 shows as Engineering, and 3 is
            // written after choosing Sales); bytes 2 to 11 hold the type text (Laptop fills 2 to 7
            // and the rest stay zero); bytes 12 to 15 hold the picture name.
            data[0] = 21;
            data[1] = 2;
            Encoding.ASCII.GetBytes("Laptop").CopyTo(data, 2);
            Encoding.ASCII.GetBytes("prin").CopyTo(data, 12);
            // Block i takes data bytes 4i to 4i+3, so block 0 is 21, 2, 'L', 'a' and block 3 is
            // the picture name.
            for (int i = 0; i < 4; i++) Array.Copy(data, i * 4, tag.Blocks[i], 0, 4);
            f.Sim.PressTrigger();
            Assert.True(Ui.WaitFor(() => Ui.Control<TextBox>(form, "tagIDTextBox").Text == Utilities.ConvertByteIdToString(id)));
            return tag;
        }

        [Fact]
        public void Setup_finds_the_reader_and_saves_it()
        {
            // With Config.xml gone, the device read back at the end has to come from what the
            // dialog's OK button saved.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml"));
            Ui.Post(() => Ui.Call(form, "setupMenuItem_Click", null, EventArgs.Empty));
            Form setup = Ui.WaitForForm("ConfigForm");
            Ui.Click(setup, "btnSearch_Click");
            // Only the simulator is in range, so the search should list exactly one device.
            Assert.True(Ui.WaitFor(() => Ui.Control<ListBox>(setup, "lstDevices").Items.Count == 1));
            Ui.Run(() => Ui.Control<ListBox>(setup, "lstDevices").SelectedIndex = 0);
            Ui.Click(setup, "btnOK_Click");
            Assert.True(Ui.WaitFor(() => !setup.Visible));
            Device saved = IDBlueDemo.Utility.GetDeviceSettings();
            Assert.Equal("Asset Desk", saved.Name);
            Assert.Equal(DemoAppFixture.Address, saved.AddressStr);
        }

        [Fact]
        public void Reading_an_asset_tag_shows_its_data()
        {
            ReadAsset(AssetTag);
            Assert.Equal("Laptop", Text("typeTextBox"));
            // Department byte 2 written by ReadAsset shows as Engineering.
            Assert.Equal("Engineering", Ui.Run(() => Ui.Control<ComboBox>(form, "cmbDept").SelectedItem));
            Assert.Equal("prin", Ui.Run(() => Ui.Get(form, "currentImageName")));
            // The picture reaches the screen (Mono draws no CenterImage picture of the box's exact size).
            PictureBox box = Ui.Control<PictureBox>(form, "assetPictureBox");
            Assert.True(Ui.WaitFor(() =>
            {
                Bitmap shot = new Bitmap(box.Width, box.Height);
                using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(box.PointToScreen(Point.Empty), Point.Empty, box.Size);
                // Pixel i sits at column i % width and row i / width; with a width of 100, pixel
                // 250 is (50, 2). More than 100 pixels below brightness 0.9 counts as a drawn
                // picture.
                return Enumerable.Range(0, shot.Width * shot.Height).Count(i => shot.GetPixel(i % shot.Width, i / shot.Width).GetBrightness() < 0.9f) > 100;
            }), "the asset picture was not drawn");
        }

        [Fact]
        public void Write_puts_the_screen_on_the_tag_at_the_trigger()
        {
            SimulatedTag tag = ReadAsset(AssetTag);
            Ui.Run(() => { Ui.Control<TextBox>(form, "typeTextBox").Text = "Printer"; Ui.Control<ComboBox>(form, "cmbDept").SelectedItem = "Sales"; });
            Ui.Click(form, "btnWrite_Click");
            f.Sim.PressTrigger();
            Assert.True(Ui.WaitFor(() => Text("lblStatus") == "Write was successful."));
            // Block 0 now holds the unchanged 21, Sales as 3, and the first two letters of
            // Printer. Block 3 still holds the picture name because the test did not change it.
            Assert.Equal(new byte[] { 21, 3, (byte)'P', (byte)'r' }, tag.Blocks[0]);
            Assert.Equal("prin", Encoding.ASCII.GetString(tag.Blocks[3]));
        }

        [Fact]
        public void Clear_tag_empties_the_first_block_at_the_trigger()
        {
            SimulatedTag tag = ReadAsset(AssetTag);
            Ui.Click(form, "mnuToolsClearTag_Click");
            f.Sim.PressTrigger();
            Assert.True(Ui.WaitFor(() => Text("lblStatus") == "Tag has been cleared."));
            // Clearing writes four zero bytes over block 0; the other blocks are not checked.
            Assert.Equal(new byte[4], tag.Blocks[0]);
        }

        [Fact]
        public void Change_image_takes_the_chosen_picture()
        {
            Ui.Post(() => Ui.Call(form, "mnuToolsChangeImage_Click", null, EventArgs.Empty));
            Form selector = Ui.WaitForForm("ImageSelector");
            Ui.Run(() => ((IDBlueDemo.ImageSelector)selector).ImageFileName = "comp.bmp");
            Ui.Answer(selector, DialogResult.OK);
            // The chosen file comp.bmp becomes the picture name comp, without its extension.
            Assert.True(Ui.WaitFor(() => (string)Ui.Get(form, "currentImageName") == "comp"));
        }

        [Fact]
        public void Write_needs_a_department_and_the_tag_on_the_screen()
        {
            ReadAsset(AssetTag);
            // An index of -1 leaves no department selected, and the write must then stop with the
            // department message.
            Ui.Run(() => Ui.Control<ComboBox>(form, "cmbDept").SelectedIndex = -1);
            Ui.Post(() => Ui.Call(form, "btnWrite_Click", null, EventArgs.Empty));
            Assert.Equal("Please select a department", Ui.DismissMessageBox());

            Ui.Run(() => Ui.Control<ComboBox>(form, "cmbDept").SelectedItem = "Sales");
            // The screen still shows AssetTag's data, so the write to OtherTag must be refused and
            // that tag's first block must stay all zero.
            SimulatedTag other = f.Sim.PresentTag(OtherTag, 1);
            Ui.Click(form, "btnWrite_Click");
            f.Sim.PressTrigger();
            Assert.StartsWith("This tag does not match", Ui.DismissMessageBox());
            Assert.Equal(new byte[4], other.Blocks[0]);
        }
    }
}
