using System;
using System.Collections;

using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common
{
	/// <summary>
	/// Event queue used for holding pending async events.
	/// </summary>
	internal class AsyncEventQueue
	{
		#region Fields
		Logging log;

		// Queue reference.
		Queue myUnraisedQueue;

		// Used to prevent asyc access from multiple threads.
		object myLockObj;

		// Data buffer that contains information pertaining to the next event to be raised.
		SyncedDataBuffer dataBuf;
		#endregion

		public AsyncEventQueue()
		{
			myUnraisedQueue = new Queue(10);
			myLockObj = new object();
			dataBuf = new SyncedDataBuffer();
			log = Logging.Instance;
		}

		/// <summary>
		/// Add an event to the queue.
		/// </summary>
		/// <param name="e">The AsyncEvent.</param>
		public void Push(AsyncEventInfo e) 
		{
			// A null event is dropped without an error, so Raise never has to deal with a null
			// entry.
			if (e != null)
			{
				lock(myLockObj)
				{
					myUnraisedQueue.Enqueue(e);
				}
			}
		}

		/// <summary>
		/// Raises the pending event and stores the relevant information for it in the data buffer.
		/// </summary>
		/// <returns>Returns an AysncEventType indicating which event was raised (None means nothing was raised).</returns>
		public AsyncEventType Raise()
		{
			// The count is checked under its own lock and the dequeue takes the lock again, so two
			// threads calling Raise together can both pass this check; the one left facing an
			// empty queue gets an exception from Dequeue.
			if (HasUnraisedEvents == false)
				return AsyncEventType.None;

			AsyncEventType eventRaised = AsyncEventType.None;

			lock(myLockObj)
			{
				// Events leave in the order Push added them, one per call.
				object o = myUnraisedQueue.Dequeue();
				AsyncEventInfo evInfo = o as AsyncEventInfo;
				if (evInfo != null)
				{
					eventRaised = evInfo.Type;
					// Store event information in data buffer.
					dataBuf.AsyncData.Clear();
					// Block pads data shorter than 4 bytes with zero; null data leaves the stored
					// block with no bytes at all.
					dataBuf.AsyncData.SetData(new Block(evInfo.Data));
					dataBuf.AsyncData.SetTagID(evInfo.TagId);

					switch (evInfo.Type)
					{
						case AsyncEventType.Select:
							dataBuf.AsyncData.SetAsyncEvent(AsyncEvents.TAG_ID);
							break;
						case AsyncEventType.Read:
							dataBuf.AsyncData.SetAsyncEvent(AsyncEvents.READ_BLOCK);
							break;
						case AsyncEventType.Wrote:
							dataBuf.AsyncData.SetAsyncEvent(AsyncEvents.WRITE_BLOCK);
							break;
						case AsyncEventType.Button:
							dataBuf.AsyncData.SetAsyncEvent(AsyncEvents.BUTTON_PRESS);
							break;
						case AsyncEventType.ReadBlocks:
							dataBuf.AsyncData.SetAsyncEvent(AsyncEvents.READ_BLOCKS);
							break;
						case AsyncEventType.None:
							dataBuf.AsyncData.SetAsyncEvent(AsyncEvents.NONE);
							break;
						// An event type with no case here is still returned to the caller, but the
						// data buffer keeps the event marker set by Clear.
						default:
							break;
					}
				}
			}

			return eventRaised;
		}

		/// <summary>
		/// Clears all pending async events.
		/// </summary>
		public void Flush()
		{
			lock(myLockObj)
			{
				myUnraisedQueue.Clear();
			}
		}

		#region Properties
		/// <summary>
		/// Returns true if there are any unraised events.
		/// </summary>
		public bool HasUnraisedEvents
		{
			get 
			{ 
				lock(myLockObj)
				{
					int i = myUnraisedQueue.Count;
					return (i > 0);
				}
			}
		}

		/// <summary>
		/// Read only; Gets the SyncedDataBuffer.AsyncDataIO object that contains info on the last event raised. 
		/// To clear the data buffer use SyncedDataBuffer.AsyncData.Clear().
		/// </summary>
		internal SyncedDataBuffer AsyncData
		{
			// There is only one buffer, so each Raise overwrites what the previous Raise stored in
			// it.
			get { return dataBuf; }
		}
		#endregion
	}

}
