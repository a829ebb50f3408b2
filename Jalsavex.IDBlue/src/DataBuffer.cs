namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Data buffer to deliver asynchronous events.  Holds the tag id,
	/// the block data and the event type of the last event.
	/// </summary>
	public class DataBuffer
	{
		private string m_TagId;
		public string TagId 
		{
			get
			{
				return m_TagId;
			}
		}
		
		internal void SetTagID(string id)
		{
			m_TagId = id;
		}
		
		private Block m_Data;
		public Block data
		{
			get
			{
				return m_Data;
			}
		}
		/// <summary>
		/// Keeps a new Block built from the source data, or null when the block or its data is
		/// null.
		/// </summary>
		internal void SetData(Block blk)
		{
			m_Data = null;
			if (blk != null && blk.Data != null)
			{
				m_Data = new Block(blk.Data);
			}
		}
		
		private AsyncEvents m_EventType;
		public AsyncEvents eventType
		{
			get
			{
				return m_EventType;
			}
		}
		internal void SetAsyncEvent(AsyncEvents eventType)
		{
			m_EventType = eventType;
		}

		/// <summary>
		/// Clear out all references in this buffer
		/// </summary>
		public void Clear()
		{
			m_EventType = AsyncEvents.NONE;
			m_Data = null;
			m_TagId = null;
			m_Data = null;
		}

	}
}
