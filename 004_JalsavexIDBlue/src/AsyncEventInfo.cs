/*
 * Holds one asynchronous event: its type, a tag ID kept as a string, and an optional raw data
 * payload. The byte-array constructor turns the tag ID into uppercase hex with two digits per byte
 * through ConvertTagId, and ToString reuses that same conversion to print the payload.
 */
using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Summary description for AsyncEventInfo.
	/// </summary>
	internal class AsyncEventInfo
	{
		private AsyncEventType type;
		private string tagId;
		private byte[] data;

		public AsyncEventInfo()
		{
			type = AsyncEventType.None;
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
			get{ return type; }
			set{ type = value; }
		}

		public string TagId
		{
			get{ return tagId; }
			set{ tagId = value; }
		}

		public byte[] Data
		{
			get{ return data; }
			set{ data = value; }
		}

		private static string ConvertTagId(byte[] tagId)
		{
			if (tagId != null) {
				StringBuilder tagIdStr = new StringBuilder();
				foreach (byte id in tagId) {
					// Example: bytes {0x0A, 0xFF} give "0AFF"; PadLeft keeps values below 0x10 at
					// two digits.
					tagIdStr.Append(Convert.ToString(id, 16).PadLeft(2, '0').ToUpper());
				}
				return tagIdStr.ToString();
			} else {
				// A null array yields an empty string rather than an exception.
				return "";
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[Async Event] ");
			sb.Append("Type: " + type.ToString());
			if (tagId != null && tagId.Length > 0) {
				sb.Append(", Tag ID: " + tagId.ToString());
			}
			if (data != null && data.Length > 0) {
				sb.Append(String.Format(", Data: [{0}]", ConvertTagId(data)));
			}
			return sb.ToString();
		}
	}
}
