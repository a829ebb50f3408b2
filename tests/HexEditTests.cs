/*
 * Tests a hex editor control that fills a 640 by 400 form, driving it through its mouse, key-press
 * and key handlers, each called by name. Each test checks what those handlers did to the bytes,
 * caret, selection, search results, undo and redo history, bookmarks, highlight regions, painting
 * and clipboard paste. The constructor waits until the control has taken the form's client size,
 * then loads 64 bytes. Cell converts a byte index into a pixel point from the control's private
 * layout fields, and the Mouse helper sends the events to that point.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MivoTix.Algorithms;
using MivoTix.WinControls.HexEditor;
using Xunit;

namespace Tests
{
    /// <summary>The hex editor in a window, driven through its own mouse and key handlers.</summary>
    public class HexEditTests : IDisposable
    {
        readonly Form form;
        readonly HexEdit hex;

        public HexEditTests()
        {
            form = Ui.Run(() => new Form { ClientSize = new Size(640, 400) });
            // Casting -1 to the enum sets every bit, so every shortcut flag is turned on; the Ctrl
            // tests below depend on the control acting on those keys itself.
            hex = Ui.Run(() => new HexEdit { Dock = DockStyle.Fill, AutoDispatchShortcuts = (HexEditShortcuts)(-1) });
            Ui.Run(() => { form.Controls.Add(hex); form.Show(); });
            // The window's size arrives from X later; the layout the cells are found with follows it.
            Assert.True(Ui.WaitFor(() => hex.Size == form.ClientSize));
            // Each byte equals its own index (0 to 63), so the expected values below come straight
            // from positions; for example, bytes 40 to 42 hold 40, 41 and 42.
            Ui.Run(() => hex.Bytes = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
        }

        public void Dispose()
        {
            Ui.Run(() => form.Close());
        }

        float Field(string name)
        {
            return Convert.ToSingle(Ui.Get(hex, name));
        }

        /// <summary>The middle of byte index's cell in the hex or the ASCII column.</summary>
        Point Cell(int index, bool ascii = false)
        {
            // Read on the control's thread, which lays the cells out again when X resizes the window late.
            return Ui.Run(() =>
            {
                // With 16 bytes per line, index 20 is row 1, column 4: x is _dataHexX plus 4.5
                // sixteenths of _dataHexXf, and y is _topMargin plus 1.5 character heights.
                int perLine = (int)Field("_bytesPerLine");
                float x = ascii ? Field("_dataAsciiX") + (index % perLine + 0.5f) * Field("_charWidth")
                    : Field("_dataHexX") + (index % perLine + 0.5f) * Field("_dataHexXf") / perLine;
                float y = Field("_topMargin") + (index / perLine + 0.5f) * Field("_charHeight");
                return Point.Round(new PointF(x, y));
            });
        }

        void Mouse(string handler, Point p)
        {
            Ui.Run(() => Ui.Call(hex, handler, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)));
        }

        void Type(string chars)
        {
            Ui.Run(() => { foreach (char c in chars) Ui.Call(hex, "OnKeyPress", new KeyPressEventArgs(c)); });
        }

        /// <summary>Ctrl plus key: the control takes undo and redo on key down, its other shortcuts on key up.</summary>
        void Ctrl(Keys key, int times = 1)
        {
            string handler = key == Keys.Z || key == Keys.Y ? "OnKeyDown" : "OnKeyUp";
            Ui.Run(() => { for (int i = 0; i < times; i++) Ui.Call(hex, handler, new KeyEventArgs(Keys.Control | key)); });
        }

        byte[] Bytes(int start, int length)
        {
            return Ui.Run(() => hex.Bytes.Skip(start).Take(length).ToArray());
        }

        [Fact]
        public void TypingInHexAndInAsciiOverwritesTheByteAtTheClick()
        {
            // A click is a press and a release: a pointer move from X while pressed would drag.
            Mouse("OnMouseDown", Cell(1));
            Mouse("OnMouseUp", Cell(1));
            Assert.Equal(1, Ui.Run(() => hex.CaretPosition));
            // "4" and "a" make byte 1 0x4A. "G" is not a hex digit and changes nothing. "1"
            // replaces the high digit of byte 2 (0x02), which gives 0x12, and byte 3 keeps 3.
            Type("4aG1");
            Assert.Equal(new byte[] { 0, 0x4A, 0x12, 3 }, Bytes(0, 4));

            // In the ASCII column one character overwrites a whole byte, so "Z!" fills bytes 20
            // and 21.
            Mouse("OnMouseDown", Cell(20, ascii: true));
            Mouse("OnMouseUp", Cell(20, ascii: true));
            Type("Z!");
            Assert.Equal(Encoding.ASCII.GetBytes("Z!"), Bytes(20, 2));
        }

        [Fact]
        public void TypingWhereNoByteCanTakeTheKeyChangesNothing()
        {
            // With no bytes, End leaves the caret before the first byte: a digit has nowhere to go.
            Ui.Run(() => hex.Bytes = new byte[0]);
            Ui.Run(() => Ui.Call(hex, "OnKeyUp", new KeyEventArgs(Keys.End)));
            Type("4");
            Assert.Empty(Ui.Run(() => hex.Bytes));

            // A letter outside Latin-1 has no byte value.
            Ui.Run(() => hex.Bytes = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
            Mouse("OnMouseDown", Cell(20, ascii: true));
            Mouse("OnMouseUp", Cell(20, ascii: true));
            Type("\u0436");
            Assert.Equal(new byte[] { 20 }, Bytes(20, 1));
        }

        [Fact]
        public void DraggingSelectsFromTheByteFirstPressedEitherWay()
        {
            Mouse("OnMouseDown", Cell(18));
            Mouse("OnMouseMove", Cell(22));
            // The selection includes both ends: a press on 18 and a move to 22 select 5 bytes.
            Assert.Equal(new[] { 18, 5 }, Ui.Run(() => new[] { hex.SelectionStart, hex.SelectionLength }));
            Mouse("OnMouseMove", Cell(3));
            // A move to a point before the first press keeps byte 18 as the far end, so bytes 3
            // through 18 give a length of 16.
            Assert.Equal(new[] { 3, 16 }, Ui.Run(() => new[] { hex.SelectionStart, hex.SelectionLength }));
            Mouse("OnMouseUp", Cell(3));
            // After the release, a move no longer changes the selection.
            Mouse("OnMouseMove", Cell(40));
            Assert.Equal(3, Ui.Run(() => hex.SelectionStart));
        }

        [Theory]
        [InlineData(SearchAlgorithm.Naive)]
        [InlineData(SearchAlgorithm.KnuthMorrisPratt)]
        [InlineData(SearchAlgorithm.BoyerMoore)]
        public void FindSelectsTheMatchAndFindAllNeverOverlaps(SearchAlgorithm algorithm)
        {
            Ui.Run(() =>
            {
                // "aaab" first occurs at 6. The next match from 7 is at 11, because the run at 10
                // has four a's before its b. The partial matches before each run give the KMP and
                // Boyer-Moore shifts something to skip over.
                hex.Bytes = Encoding.ASCII.GetBytes("xabaabaaabaaaab-aaaa");
                hex.DefaultPatternSearchAlgorithm = algorithm;
            });
            Assert.Equal(6, Ui.Run(() => hex.Find("aaab", 0)));
            Assert.Equal(new[] { 6, 4 }, Ui.Run(() => new[] { hex.SelectionStart, hex.SelectionLength }));
            Assert.Equal(11, Ui.Run(() => hex.Find("aaab", 7)));
            Assert.Equal(-1, Ui.Run(() => hex.Find("abc", 0)));
            // From 15, "aa" starts at 16, 17 and 18. The search resumes after each match, so 17 is
            // not reported.
            Assert.Equal(new[] { 16, 18 }, Ui.Run(() => hex.FindAll("aa", 15, Encoding.ASCII)));
        }

        [Fact]
        public void UndoAndRedoStepThroughTheTypedDigits()
        {
            Mouse("OnMouseDown", Cell(0));
            Type("ff");
            // Each typed digit is its own undo step: the first undo takes back the second "f"
            // (0xFF to 0xF0), and the next undo takes back the first (0xF0 to 0).
            Ctrl(Keys.Z);
            Assert.Equal(0xF0, Bytes(0, 1)[0]);
            Ctrl(Keys.Z);
            Assert.Equal(0, Bytes(0, 1)[0]);
            // Two redos replay both digits and return the byte to 0xFF.
            Ctrl(Keys.Y, 2);
            Assert.Equal(0xFF, Bytes(0, 1)[0]);
        }

        [Fact]
        public void UndoGoesBackNoFurtherThanItsBuffer()
        {
            // 512 edits are kept: of 260 bytes typed (520 digits), the first 8 digits stay.
            Ui.Run(() => hex.Bytes = new byte[260]);
            Mouse("OnMouseDown", Cell(0));
            Type(new string('1', 520));
            Ctrl(Keys.Z, 520);
            byte[] bytes = Bytes(0, 260);
            // Two "1" digits make one byte 0x11, so the 8 digits that survive the undos are bytes
            // 0 to 3.
            Assert.All(bytes.Take(4), b => Assert.Equal(0x11, b));
            Assert.All(bytes.Skip(4), b => Assert.Equal(0, b));
        }

        [Fact]
        public void BookmarksToggleAtTheCaretAndTheCaretMovesBetweenThem()
        {
            Mouse("OnMouseDown", Cell(5));
            // A press alone moves the caret, so this bookmark goes at byte 5.
            Ctrl(Keys.B);
            Mouse("OnMouseDown", Cell(40));
            Ctrl(Keys.B);
            Assert.Equal(new[] { 5, 40 }, Ui.Run(() => hex.Bookmarks.Cast<int>().ToArray()));
            // From the caret at 40, Ctrl+P goes back to the bookmark at 5, and Ctrl+N then goes
            // forward to 40.
            Ctrl(Keys.P);
            Assert.Equal(5, Ui.Run(() => (int)Ui.Get(hex, "_caretPosition")));
            Ctrl(Keys.N);
            Assert.Equal(40, Ui.Run(() => (int)Ui.Get(hex, "_caretPosition")));
            // Ctrl+B on a byte that already has a bookmark removes it.
            Ctrl(Keys.B);
            Assert.Equal(new[] { 5 }, Ui.Run(() => hex.Bookmarks.Cast<int>().ToArray()));
        }

        [Fact]
        public void CtrlHMakesTheSelectionAHighlightRegionThatIsPainted()
        {
            Ui.Run(() => hex.SetSelection(17, 3));
            Ctrl(Keys.H);
            HighlightRegion region = Ui.Run(() => hex.HighlightRegions.Cast<HighlightRegion>().Single());
            Assert.Equal(new[] { 17, 3 }, new[] { region.Start, region.Length });

            // Painted with the Win32 replacements: the region's colour and the bytes' text.
            Ui.Run(() => hex.SetSelection(0, 0));
            Bitmap shot = Ui.Run(() => { Bitmap b = new Bitmap(hex.Width, hex.Height); hex.DrawToBitmap(b, hex.ClientRectangle); return b; });
            Point inRegion = Cell(18), firstByte = Cell(0);
            // The pixel 4 above the centre of cell 18 must be the region colour darkened by 0.4.
            Assert.Equal(MivoTix.WinControls.ConvertColor.DarkenColor(region.Color, 0.4f).ToArgb(), shot.GetPixel(inRegion.X, inRegion.Y - 4).ToArgb());
            // This counts the dark pixels (brightness below 0.5) in a 12 by 10 box around the
            // centre of byte 0. More than 5 of them means its digits were drawn.
            int textPixels = Enumerable.Range(firstByte.X - 6, 12)
                .SelectMany(x => Enumerable.Range(firstByte.Y - 5, 10).Select(y => shot.GetPixel(x, y)))
                .Count(c => c.GetBrightness() < 0.5f);
            Assert.True(textPixels > 5, "the first byte's digits were not drawn");
        }

        [Fact]
        public void CopyThenPasteReplacesTheSelectedBytes()
        {
            // With nothing copied, paste does nothing.
            Ui.Run(() => { Clipboard.Clear(); hex.SetSelection(40, 3); });
            // The clipboard is empty, so Ctrl+V leaves bytes 40 to 42 as they were.
            Ctrl(Keys.V);
            Assert.Equal(new byte[] { 40, 41, 42 }, Bytes(40, 3));

            Ui.Run(() => hex.SetSelection(2, 3));
            Ctrl(Keys.C);
            Ui.Run(() => hex.SetSelection(40, 3));
            Ctrl(Keys.V);
            // The three copied bytes (2, 3, 4) replace the three selected bytes, and byte 43 is
            // not touched, so the length stays the same.
            Assert.Equal(new byte[] { 2, 3, 4, 43 }, Bytes(40, 4));
            // A single undo restores all three pasted bytes.
            Ctrl(Keys.Z);
            Assert.Equal(new byte[] { 40, 41, 42 }, Bytes(40, 3));
        }
    }
}
