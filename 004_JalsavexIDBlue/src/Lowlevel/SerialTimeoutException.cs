using System;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Summary description for SerialTimeoutException.
	/// </summary>
	internal class SerialTimeoutException : Exception
	{
		/// <summary>
		/// Carries no message or inner exception; the exception type alone signals the timeout.
		/// </summary>
		public SerialTimeoutException() : base()
		{
		}
	}
}
