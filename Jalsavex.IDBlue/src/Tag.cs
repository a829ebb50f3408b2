using System;
using System.Text;

namespace Jalsavex.IDBlue
{

	/// <summary>
	/// Tag object returned from GetTag from the device.  Tags contain several elements 
	/// passed from the device.  The Id associated with the tag, the Data associated with
	/// the tag, and the Timestamp at which the tag was read.
	/// </summary>
	public class Tag
	{
		private DateTime dt;
		private byte[] data;
		private string id;
		private string hexData;

		/// <summary>
		/// The data array is kept as given, not copied; HexData is computed once here, so later
		/// changes to the array are not reflected in it.
		/// </summary>
		public Tag(string id, DateTime dt, byte[] data)
		{
			this.id = id;
			this.dt = dt;
			this.data = data;

			if (data != null)
			{
				StringBuilder sb = new StringBuilder();
				foreach (byte b in data)
				{
					sb.Append(b.ToString("X").PadLeft(2,'0'));
				}
				hexData = sb.ToString();
			}
			else
			{
				hexData = "";
			}
			
			
		}
		/// <summary>
		/// The byte id is turned into uppercase hex, {0x0A, 0xFF} gives "0AFF"; a null id throws.
		/// </summary>
		public Tag(byte[] id, DateTime dt, byte[] data):this(ConvertTagId(id), dt, data)
		{
		}
		/// <summary>
		/// Timestamp as datetime object
		/// </summary>
		public DateTime Timestamp
		{
			get
			{
				return dt;
			}
		}

		/// <summary>
		/// Tag Id as string
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// Tag data as byte[]
		/// </summary>
		public byte[] Data
		{
			get
			{
				return data;
			}
		}

		/// <summary>
		/// Hex data as string
		/// </summary>
		public string HexData
		{
			get
			{
				return hexData;
			}
		}

		/// <summary>
		/// Convert the tag Id from the input type to a string.
		/// Add functions with same name but differing in argument
		/// type to expand. byte[] currently supported.
		/// </summary>
		private static string ConvertTagId(byte[] tagId)
		{
			System.Text.StringBuilder b = new  System.Text.StringBuilder();
			foreach (byte bid in tagId)
				b.Append(Convert.ToString(bid, 16).PadLeft(2, '0').ToUpper());
			return b.ToString();
		}

		private void FillHexData()
		{

		}
		
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Timestamp: " + dt.ToShortDateString() + " " + dt.ToShortTimeString());
			sb.Append(" ");
			if (Id == null)
			{
				sb.Append("Id:(null)");
			}
			else
			{
				sb.Append("Id:" + Id);
			}
			sb.Append(" ");
			if (Data == null)
			{
				sb.Append("Data:(null)");
			}
			else
			{
				StringBuilder data_str = new StringBuilder();
				// Bytes are space separated here, e.g. "0A FF", unlike HexData which has no
				// separators.
				for (int i=0; i<data.Length; i++)
				{
					data_str.Append(data[i].ToString("X").PadLeft(2,'0'));
					if (i != data.Length-1)
					{
						data_str.Append(" ");
					}
				}
				sb.Append("Data:" + data_str.ToString());
			}

			return sb.ToString();
		}
		
	}
}
