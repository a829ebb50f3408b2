using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// This simple storage class is just for passing data between threads.
	///
	/// Certain classes in the IDBlueDriver namespace need to be able to share
	/// information asynchronously, and without using explicit events.
	///
	/// Note that this class does all the work of type conversion for us.
	/// </summary>
	internal class AsyncEventInfo
	{
		private AsyncEventType type;
		private string tagId;
		private byte[] data;

		public AsyncEventInfo()
		{
			type = AsyncEventType.None;
			// Empty string, not null, so ToString skips the tag ID.
			tagId = "";
			data = null;
		}

		public AsyncEventInfo(AsyncEventType type, string tagId, byte[] data)
		{
			this.type = type;
			this.tagId = tagId;
			this.data = data;
		}

		public AsyncEventInfo(AsyncEventType type, byte[] tagId, byte[] data)
		{
			this.type = type;
			this.tagId = ConvertTagId(tagId);
			this.data = data;
		}


		public AsyncEventType Type
		{
			get {return type;}
			set {type = value;}
		}

		public string TagId
		{
			get {return tagId;}
			set {tagId = value;}
		}

		public byte[] Data
		{
			get {return data;}
			set {data = value;}
		}



		/// <summary>
		/// Each byte becomes two uppercase hex digits, so {0x0A,0xFF} gives "0AFF"; null gives an
		/// empty string.
		/// </summary>
		private static string ConvertTagId(byte[] tagId)
		{
			if (tagId != null)
			{
				StringBuilder sb = new StringBuilder();
				foreach (byte b in tagId)
				{
					sb.Append(Convert.ToString(b, 16).PadLeft(2, '0').ToUpper());
				}
				return sb.ToString();
			}

			return "";
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[Async Event] ");
			sb.Append("Type: " + type);
			if (tagId != null && tagId.Length > 0)
				sb.Append(", Tag ID: " + tagId);
			if (data != null && data.Length > 0)
				sb.Append(string.Format(", Data: [{0}]", ConvertTagId(data)));
			return sb.ToString();
		}
	}
}
