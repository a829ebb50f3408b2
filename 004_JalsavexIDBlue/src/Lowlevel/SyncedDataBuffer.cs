/*
 * Holds the latest tag id as an uppercase hex string, an async event status and a shared
 * DataBuffer, with the id and status read and written under a lock on this instance.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Lowlevel
{
    internal class SyncedDataBuffer
    {
        private Logging log;

        public SyncedDataBuffer()
        {
            log = Logging.Instance;
        }

        private Block _dataBuf;
        private string _tagId;
        public string TagId
        {
            get
            {
                string b;
                lock (this)
                    b = _tagId;
                return b;
            }
        }

        public void SetTagId(byte[] tagId)
        {
            // Builds the string outside the lock and only swaps it in under the lock. {0x0A, 0xFF}
            // becomes "0AFF", because Convert.ToString gives a lowercase "a" that is padded and
            // then uppercased. A null array throws at the foreach before anything changes.
            StringBuilder s = new StringBuilder();
            foreach (byte b in tagId)
            {
                s.Append(Convert.ToString(b, 16).PadLeft(2, '0').ToUpper());
            }

            lock (this)
            {
                _tagId = s.ToString();
            }
        }

        private AsyncEvents _event;
        public AsyncEvents EventStatus
        {
            get
            {
                AsyncEvents val;
                lock (this)
                    val = _event;
                return val;
            }
        }

        /// <summary>
        /// Current async data buffer
        /// </summary>
        public DataBuffer AsyncData
        {
            get
            {
                lock (this) { }
                return _AsyncData;
            }
        }

        /// <summary>
        /// Created once with the object; AsyncData hands out this same instance, so every caller
        /// shares it.
        /// </summary>
        private DataBuffer _AsyncData = new DataBuffer();
    }
}
