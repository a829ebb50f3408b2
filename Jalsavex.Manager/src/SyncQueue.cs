/*
 * Wraps a non-generic Queue and locks its SyncRoot for each operation. Pop returns null when the
 * queue is empty and Push ignores null, so a null from Pop always means the queue was empty.
 */
using System.Collections;

namespace Jalsavex.Manager
{
	/// <summary>
	/// A thread-safe queue of objects.
	/// </summary>
	public class SyncQueue
	{
		private Queue _myQueue;
		
		public SyncQueue()
		{
			_myQueue = new Queue();
		}

		public object Pop()
		{
			object obj = null;
			lock (_myQueue.SyncRoot)
			{
				if (_myQueue.Count > 0)
					obj = _myQueue.Dequeue();
			}

			return obj;
		}

		public void Push(object o)
		{
			lock (_myQueue.SyncRoot)
			{
				if (o != null)
					_myQueue.Enqueue(o);
			}
		}

		public int Count
		{
			get 
			{
				int count = 0;
				lock (_myQueue.SyncRoot)
					count = _myQueue.Count;
				return count;
			}
		}

	}
}
