/*
 * Provides one lazily created instance that tags each message with a level name (debug, info, warn
 * or error) and hands it to SendToLog.
 */
using System.Text;

namespace Jalsavex.IDBlue.Common.Utils
{
	internal sealed class Logging	
	{
		private Logging() {}
		private const string fileName = ".\\idblue_driver.log";
		private static Logging log;
		internal static Logging Instance
		{
			get
			{
				if (log == null) log = new Logging();
				return log;
			}
		}

		internal void debug(string msg)
		{
			SendToLog("debug", msg);
		}

		internal void debug(string msg, byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(msg);
			sb.Append(" ");
			foreach (byte b in data)
			{
				// Writes each byte in uppercase hex without padding, followed by a space, so msg
				// "rx" with bytes 0x08 and 0x0A gives "rx 8 A ".
				sb.Append(b.ToString("X"));
				sb.Append(" ");
			}
			SendToLog("debug", sb.ToString());
		}

		internal void debug(string msg, params string[] objs)
		{
			// msg is a format string, and its placeholders take objs in order.
			SendToLog("debug", string.Format(msg, objs));
		}

		internal void info(string msg)
		{
			SendToLog("info", msg);
		}

		internal void error(string msg)
		{
			SendToLog("error", msg);
		}

		internal void warn(string msg)
		{
			SendToLog("warn", msg);
		}

		private void SendToLog(string level, string msg)
		{
		}
	}
}
