using System;

namespace Jalsavex.IDBlue.Lowlevel
{

    /// <summary>
    /// Serial communication timeout
    /// </summary>
	internal class SerialTimeoutException : Exception
	{
		public SerialTimeoutException() : base(){}

	}
}
