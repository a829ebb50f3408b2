/*
 * Offers level-named logging methods on one shared instance that is created on first access. Each
 * method builds its message text and passes it, with its level name, to SendToLog.
 */
using System.Text;

namespace Jalsavex.IDBlue.Common.Utils
{
    internal sealed class Logging
    {
        #region Singleton Logging

        private const string fileName = @".\idblue_driver.log";
        private static Logging log;
        private Logging()
        {
        }

        internal static Logging Instance
        {
            get
            {
                if (log == null)
                {
                    log = new Logging();
                }

                return log;
            }
        }

        internal void debug(string msg)
        {
            SendToLog("debug", msg);
        }

        /// <summary>
        /// Each byte is appended in uppercase hex without zero padding and followed by a space; msg
        /// "Rx" with bytes 0x0A and 0xFF gives "Rx A FF " with a trailing space.
        /// </summary>
        internal void debug(string msg, byte[] data)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(msg);

            sb.Append(" ");

            foreach (byte b in data)
            {
                sb.Append(b.ToString("X"));
                sb.Append(" ");
            }

            SendToLog("debug", sb.ToString());
        }
        
        /// <summary>
        /// The strings fill the placeholders in msg in order, so {0} takes objs[0]; a placeholder
        /// beyond the supplied count makes string.Format throw a FormatException.
        /// </summary>
        internal void debug(string msg, params string[] objs)
        {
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
        #endregion Singleton Logging
    }
}
