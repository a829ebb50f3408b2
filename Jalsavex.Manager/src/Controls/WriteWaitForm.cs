using System.Windows.Forms;

namespace Jalsavex.Manager.Controls
{
	/// <summary>
	/// Shown while a write waits for the IDBlue button. The asset demo closes it with OK when the
	/// button press comes; its one button, Cancel, gives up the write.
	/// </summary>
	public class WriteWaitForm : MessageForm
	{
		public WriteWaitForm(Control parent) : base(parent, "Please press the IDBlue button to update tag data.")
		{
			btnOk.Text = "Cancel";
			btnOk.DialogResult = DialogResult.Cancel;
			AcceptButton = null;
			CancelButton = btnOk;
			Name = "WriteWaitForm";
		}
	}
}
