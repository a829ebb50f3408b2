using System;

namespace Jalsavex.IDBlue
{

	/// <summary>
	/// Initialization exception for failed initialization.  Can occur if: the Bluetooth radio is not
	/// turned on, no paired and connected IDBlue devices are found, the IgnoreRegistry function is
	/// enabled and the Bluetooth radio is off upon initialization due to the desktop environment not
	/// turning on the Bluetooth radio (FC SO guidlines) or other general failure of the serial port.
	/// </summary>
	public class IDBlueInitException : Exception
	{
		public IDBlueInitException() : base()
		{
		}

		public IDBlueInitException(string message) : base (message)
		{
		}

		public IDBlueInitException(string message, Exception inner) : base (message, inner)
		{
		}

	}
}
