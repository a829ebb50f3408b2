namespace Jalsavex.IDBlue
{
	/// <summary>
	/// A wrapper class for returning the last tagId, its block length, and 
	/// and the data buffer itself to the user.  
	/// 
	/// </summary>
	public class DataBuffer 
	{
		private string m_TagId;
		private Block m_Data;
		private AsyncEvents m_EventType;

		/// <summary>
		/// The tagID read
		/// </summary>
		public string TagId
		{
			get{ return m_TagId; }
		}

		/// <summary>
		/// The tagID Read
		/// </summary>
		/// <param name="id">The tagId</param>
		internal void SetTagID(string id)
		{
			m_TagId = id;
		}

		/// <summary>
		/// The block data contained in the buffer
		/// </summary>
		public Block data
		{
			get{ return m_Data; }
		}

		/// <summary>
		/// The block data
		/// </summary>
		/// <param name="blk">The data</param>
		internal void SetData(Block blk)
		{
			// Clears first so a null block, or a block with null Data, leaves no stale data from
			// the previous event.
			m_Data = null;
			if (blk != null && blk.Data != null) {
				// Stores a new Block built from the caller's data rather than the caller's own
				// Block instance.
				m_Data = new Block(blk.Data);
			}
		}

		/// <summary>
		/// The event type associated with this event
		/// </summary>
		public AsyncEvents eventType
		{
			get{ return m_EventType; }
		}

		/// <summary>
		/// Set the event type
		/// </summary>
		/// <param name="eventType">The event type</param>
		internal void SetAsyncEvent(AsyncEvents eventType) 
		{
			m_EventType = eventType;			
		}

		/// <summary>
		/// Clear the above variables
		/// </summary>
		public void Clear() 
		{
			// Resets to NONE so a cleared buffer reads as carrying no event; tag id and data both
			// go back to null.
			m_EventType = AsyncEvents.NONE;
			m_Data = null;
			m_TagId = null;
			m_Data = null;
		}
	}
}
