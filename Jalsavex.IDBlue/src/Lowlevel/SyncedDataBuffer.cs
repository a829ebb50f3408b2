/*
 * Holds a tag id and async event state that several threads touch, and guards each access with a
 * lock on the instance.
 */
using System;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// A generic container for holding intermediate tag data.
	/// </summary>
	class SyncedDataBuffer
	{
		//synchronized 
		public string TagId
		{
			get
			{
				lock(this) {
					return _tagId;
				}
			}
		}
		Common.Utils.Logging log;
		public SyncedDataBuffer()
		{
			log = Common.Utils.Logging.Instance;
		}

		Block _dataBuf = null;
		string _tagId = null;
		AsyncEvents _event = AsyncEvents.NONE;
		DataBuffer _AsyncData = new DataBuffer();

		public void SetTagId(byte[] tagId)
		{	
			// Builds the uppercase hex string outside the lock, so {0x0A, 0xFF} gives 0AFF, and
			// takes the lock only to publish it.
			System.Text.StringBuilder b = new  System.Text.StringBuilder();
			foreach (byte bid in tagId)
				b.Append(Convert.ToString(bid, 16).PadLeft(2, '0').ToUpper());
			lock(this) {
				_tagId = b.ToString();
			}
		}


		public AsyncEvents EventStatus
		{
			get
			{
				lock(this) {
					return _event;
				}
			}
		}

		public DataBuffer AsyncData
		{
			get
			{
				// Only fetching the reference is locked. Callers then use the shared DataBuffer
				// without this lock.
				lock(this) {
					//read out from _AsyncData
					return _AsyncData;
				}
			}
		}
	}
}
