using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Encapsulates the tag selected object.  A select
	/// media object is the tranform from tag media id
	/// plus protocol to a name value pair representing 
	/// </summary>
	public class SelectMediaObject
	{
		/// <summary>
		/// Select media object byte from mediaID[]
		/// </summary>
		
		private byte[] mediaID;
		/// <summary>
		/// Protocol this tag is associated with
		/// </summary>
		private RFIDProtocol protocol;

		public SelectMediaObject()
		{
		}

		/// <summary>
		/// Copy constructor: the media id bytes are duplicated, not shared; a null source gives an
		/// empty object.
		/// </summary>
		public SelectMediaObject(SelectMediaObject selectMediaObject) {
			if (selectMediaObject != null) {
				protocol = selectMediaObject.Protocol;
				if (selectMediaObject.MediaID != null) {
					MediaID = new byte[selectMediaObject.MediaID.Length];
					Array.Copy(selectMediaObject.MediaID, 0, MediaID, 0, selectMediaObject.MediaID.Length);
				}
			}
		}

		/// <summary>
		/// Each byte is two uppercase hex digits, {0x0A, 0x1B} gives "0A1B"; a null id gives "".
		/// </summary>
		public string MediaIDToString()
		{
			if (MediaID == null)
			{
				return "";
			}
			System.Text.StringBuilder b = new  System.Text.StringBuilder();
			for(int i = 0; i < MediaID.Length; i++)
			{
				b.Append(MediaID[i].ToString("X").PadLeft(2,'0'));
			}
			return b.ToString();
		}

		public RFIDProtocol Protocol
		{
			get
			{
				return protocol;
			}
			set
			{
				protocol = value;
			}
		}

		public byte[] MediaID
		{
			get
			{
				return mediaID;
			}
			// Stores a copy of the array, so later changes to the caller's array do not show; a
			// null value throws.
			set
			{
				mediaID = new byte[value.Length];
				Array.Copy(value, 0, mediaID, 0, value.Length);
			}
		}
		
		public override string ToString()
		{
			StringBuilder b = new StringBuilder();
			string id = MediaIDToString();

			// MediaIDToString never returns null, so this branch is not reached; a missing id
			// prints as "Id: ".
			if (id == null)
			{
				b.Append("Id:(null)");
			}
			else
			{
				b.Append("Id: " + id);
			}
			b.Append(" ");
			b.Append("Protocol: " + protocol);
			return b.ToString();
		}

	}
}
