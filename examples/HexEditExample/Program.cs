using System;
using System.Drawing;
using System.Windows.Forms;
using MivoTix.WinControls.HexEditor;

// Shows the file named on the command line in a HexEdit. Type over the bytes in the hex or
// ASCII column; Ctrl+Z/Ctrl+Y undo and redo, Ctrl+B toggles a bookmark at the caret and
// Ctrl+N/Ctrl+P move between bookmarks; the box at the top finds the next match of its text.
class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		HexEdit hexEdit = new HexEdit();
		hexEdit.Dock = DockStyle.Fill;
		hexEdit.AutoDispatchShortcuts = (HexEditShortcuts) (-1);
		TextBox pattern = new TextBox();
		Button find = new Button();
		find.Text = "Find next";
		find.Dock = DockStyle.Right;
		find.Click += delegate
		{
			int start = hexEdit.SelectionLength > 0 ? hexEdit.SelectionStart + 1 : hexEdit.CaretPosition;
			if (hexEdit.Find(pattern.Text, Math.Max(0, start)) < 0)
				MessageBox.Show("\"" + pattern.Text + "\" not found.");
			hexEdit.Focus();
		};
		Panel top = new Panel();
		top.Dock = DockStyle.Top;
		top.Height = find.Height;
		pattern.Dock = DockStyle.Fill;
		top.Controls.Add(pattern);
		top.Controls.Add(find);
		Form form = new Form();
		form.Text = "HexEdit - " + args[0];
		form.ClientSize = new Size(640, 400);
		form.Controls.Add(hexEdit);
		form.Controls.Add(top);
		form.Load += delegate { hexEdit.LoadFile(args[0]); hexEdit.Focus(); };
		Application.Run(form);
	}
}
