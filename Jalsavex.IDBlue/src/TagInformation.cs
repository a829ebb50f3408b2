using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Tag Information structure returned from the device. Gives
	/// the Block Count, Bytes per Block, as well as the used
	/// Tag Id
	/// </summary>
	public class TagInformation
	{
		private int m_BlockCount;
		// Total number of blocks of RFID memory
		public int BlockCount
		{
			get		{	return m_BlockCount;	}
		}

		private int m_BytesPerBlock;
		// Number of bytes per block of RFID memory
		public int BytesPerBlock
		{
			get		{	return m_BytesPerBlock;	}
		}

		private byte[] m_TagId;
		public byte[] TagId
		{
			get		{	return m_TagId;	}
		}

		internal int _BlockCount
		{
			set		{	m_BlockCount = value;	}
		}
		internal int _BytesPerBlock
		{
			set		{	m_BytesPerBlock = value;	}
		}
		/// <summary>
		/// Stores a copy of the given array; null throws.
		/// </summary>
		internal byte[] _TagId
		{
			set
			{
				m_TagId = new byte[value.Length];
				Array.Copy(value, 0, m_TagId, 0, m_TagId.Length);
			}
		}

		/// <summary>
		/// Without a tag id only the type name is printed.
		/// </summary>
		public override string ToString()
		{
			StringBuilder b = new StringBuilder();
			if (m_TagId == null)
			{
				b.Append(base.ToString());
			}
			else
			{
				b.Append("Tag ID: " + ConvertBuffer(m_TagId));
				b.Append(", Block Count = " + m_BlockCount);
				b.Append(", Bytes per Block = " + m_BytesPerBlock);
			}
			return b.ToString();
		}

		private static string ConvertBuffer(byte[] buf)
		{
			System.Text.StringBuilder builder = new  System.Text.StringBuilder();
			for(int i = 0; i < buf.Length; i++)
			{
				builder.Append(buf[i].ToString("X").PadLeft(2,'0'));
			}
			return builder.ToString();
		}
	}
}
