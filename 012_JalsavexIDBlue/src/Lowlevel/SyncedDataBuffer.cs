/*
 * Shared store for the current tag ID as a hex string, an async event status and an async data
 * buffer. Each accessor takes a lock on the instance so that worker threads can read and write
 * these values.
 */
using System;
using System.Text;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Summary description for SyncedDataBuffer.
	/// </summary>
	internal class SyncedDataBuffer
	{
        private Jalsavex.IDBlue.Common.Utils.Logging log = null;

        private Block _dataBuf;
        private string _tagId;
        public string TagId { get { lock (this) { return _tagId; } } }
        public void SetTagId(byte [] tagId)  
        {
            // Convert the ID to a string to return to the buffer

            System.Text.StringBuilder idString = new System.Text.StringBuilder();
            // Each byte becomes two uppercase hex digits with no separator, so {0xE0, 0x04, 0x01}
            // gives "E00401". The string is built outside the lock, and only the assignment is
            // locked.
            foreach (byte octet in tagId)
            {
                idString.Append(System.Convert.ToString(octet, 16).PadLeft(2, '0').ToUpper());
            }
            lock(this)
            {
                _tagId = idString.ToString();
            }
        }

        private AsyncEvents _event;
        public AsyncEvents EventStatus { get { lock (this) { return _event; } } }

        private DataBuffer _AsyncData = new DataBuffer();
        public DataBuffer AsyncData 
        { 
            get 
            {
                lock (this)
                {
                    // The lock covers only fetching the reference; every call returns the same
                    // DataBuffer instance.
                    return _AsyncData;
                }
            }
        }

		public SyncedDataBuffer() 
        {
			log = Jalsavex.IDBlue.Common.Utils.Logging.Instance;
		}
    }
}
