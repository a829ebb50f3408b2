/*
 * Holds a legacy record of a read time, raw id bytes and an integer type, and can build one from a
 * Tag.
 */
using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// EntryPoint not use with Rev D hardware or beyond.  Retained for backwards compatibility
	/// </summary>
	[Obsolete("This class has been superceded by the Tag class.  Please use the Tag class and the matching GetTag methods to retrieve stored tag records from the device", false)]
	public class EntryPoint
	{
		DateTime m_Time;
		public DateTime Time
		{
			get
			{
				return m_Time;
			}
		}

		byte[] m_Id;
		public string IdStr
		{
			get
			{
				// Prefixes 0x and writes each byte as two uppercase hex digits, so {0x0A, 0xFF}
				// gives 0x0AFF. A null id throws.
				StringBuilder sb = new StringBuilder();
				sb.Append("0x");
				foreach (byte b in m_Id)
				{
					sb.Append(b.ToString("X").PadLeft(2,'0'));
				}
				return sb.ToString();
			}
		}
		public byte[] Id
		{
			get
			{
				return m_Id;
			}
		}

		int m_Type;
		public int Type
		{
			get
			{
				return m_Type;
			}
		}

		internal EntryPoint(DateTime time, byte[] id, int type)
		{
			m_Time = time;
			m_Id = id;
			m_Type = type;
		}

		public static EntryPoint ConvertTag(Tag tag)
		{
			if (tag != null)
			{
				// The type is the tag's first data byte, so the tag needs non-empty Data.
				EntryPoint ep = new EntryPoint(tag.Timestamp, Utilities.GetHexBytes(tag.Id), tag.Data[0]);
				return ep;
			}
			return null;
		}
	}
}
