using System;

namespace Jalsavex.IDBlue
{
    /// <summary>
    /// Thrown when the application tries to access a device that is not connected.
    /// </summary>
	public class IDBlueNotConnectedException : Exception
	{
		public IDBlueNotConnectedException() : base()
		{
		}

		public IDBlueNotConnectedException(string message) : base (message)
		{
		}

	}
}
