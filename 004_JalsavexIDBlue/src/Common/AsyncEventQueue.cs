/*
 * Buffers asynchronous event records and hands them out one at a time, oldest first. Push, Raise,
 * Flush and HasUnraisedEvents all take the same lock object, so the queue can be shared across
 * threads. Raise copies the dequeued record's data, tag ID and mapped event code into one shared
 * SyncedDataBuffer, which AsyncData exposes. A caller therefore reads AsyncData after Raise
 * returns and before the next Raise overwrites it.
 */
using System;
using System.Collections;
using System.Threading;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common
{
    internal class AsyncEventQueue {

        private Logging log;
        /// <summary>
        /// Holds records that were pushed but not yet raised; the capacity of 10 is only a starting
        /// size and grows as needed.
        /// </summary>
        private Queue myUnraisedQueue;
        private Object myLockObj;
        private SyncedDataBuffer dataBuf;

        public AsyncEventQueue() {
            myUnraisedQueue = new Queue(10);
            myLockObj = new Object();
            dataBuf = new SyncedDataBuffer();
            log = Logging.Instance;
        }

        /// <summary>
        /// A null record is ignored rather than queued, so Raise never dequeues a null that came
        /// from Push.
        /// </summary>
        public void Push(AsyncEventInfo e) {
            if (e == null) {
                return;
            }
            Monitor.Enter(myLockObj);
            myUnraisedQueue.Enqueue(e);
            Monitor.Exit(myLockObj);            
        }

        public AsyncEventType Raise() {
            // The emptiness check is repeated under the lock before the dequeue, so a concurrent
            // Flush or Raise cannot empty the queue in between.
            if (!HasUnraisedEvents) {
                return AsyncEventType.None;
            }
            AsyncEventType retVal = AsyncEventType.None;

            Monitor.Enter(myLockObj);
            try {
            if (myUnraisedQueue.Count == 0) {
                return AsyncEventType.None;
            }
            // Dequeue takes the oldest record, so events are raised in the order they were pushed.
            Object o = myUnraisedQueue.Dequeue();

            // An object that is not an AsyncEventInfo is still removed from the queue, but it
            // leaves dataBuf untouched and Raise returns None.
            AsyncEventInfo info = o as AsyncEventInfo;
            if (info != null) {

                retVal = info.Type;

                // Clearing first resets the shared buffer before this event's data, tag ID and
                // event code are written into it.
                dataBuf.AsyncData.Clear();
                dataBuf.AsyncData.SetData(new Block(info.Data));
                dataBuf.AsyncData.SetTagID(info.TagId);

                // Maps the queue's AsyncEventType to the buffer's AsyncEvents code; for example, a
                // Read record gets READ_BLOCK and a ReadBlocks record gets READ_BLOCKS. A type
                // with no matching case gets no SetAsyncEvent call.
                switch (info.Type) {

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
                    default:
                        break;
                }
            }

            } finally {
                Monitor.Exit(myLockObj);
            }
            return retVal;
        }

        /// <summary>
        /// Discards every pending record without raising it; the last raised event stays in
        /// dataBuf.
        /// </summary>
        public void Flush() {
            Monitor.Enter(myLockObj);
            myUnraisedQueue.Clear();
            Monitor.Exit(myLockObj);
        }

        /// <summary>
        /// The count is read under the lock, but another thread can push or raise right after, so
        /// the answer may already be out of date when the caller acts on it.
        /// </summary>
        public bool HasUnraisedEvents {
            get {
                Monitor.Enter(myLockObj);
                int retVal = myUnraisedQueue.Count;
                Monitor.Exit(myLockObj);
                return  retVal > 0;
            }
        }

        /// <summary>
        /// Returns the same buffer instance each time. Its contents change on every Raise that
        /// dequeues an AsyncEventInfo.
        /// </summary>
        internal SyncedDataBuffer AsyncData {
            get {
                return dataBuf;
            }
        }

    }
}
