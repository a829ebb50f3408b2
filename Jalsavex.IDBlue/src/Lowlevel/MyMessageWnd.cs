using CyraRio;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Summary description for MyMessageWnd.
	/// </summary>
	internal class MyMessageWnd : BaracodaWindow
	{
		/// <summary>
		/// The driver this Baracoda window was created for.
		/// </summary>
		private IDBlueDriver destination;

		public MyMessageWnd(IDBlueDriver destination)
		{
			this.destination = destination;
		}
	}
}
