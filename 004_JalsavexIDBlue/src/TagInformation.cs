/*
 * Public read-only summary of a tag: its ID, block count and bytes per block, filled in through
 * internal setters. ToString prints the ID in hex with both counts, or falls back to the default
 * object text while no ID is set.
 */
using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Summary description for TagInformation.
	/// </summary>
	public class TagInformation
	{
		public TagInformation() {}
		
		public int BlockCount 
		{
			get { return m_BlockCount; }
		}

		public int BytesPerBlock 
		{
			get { return m_BytesPerBlock; }	
		}

		public byte[] TagId 
		{
			get { return m_TagId; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (null == m_TagId) 
			{
				sb.Append(base.ToString());
				return sb.ToString();
			}

			sb.Append("Tag ID: " + ConvertBuffer(m_TagId));
			sb.Append(", Block Count = " + m_BlockCount);
			sb.Append(", Bytes per Block = " + m_BytesPerBlock);
			return sb.ToString();
		}

		private static string ConvertBuffer(byte[] buf) 
		{
			StringBuilder sb = new StringBuilder();
			for (int i=0; i < buf.Length; i++)
			{
				// Each byte becomes two uppercase hex digits, e.g. {0x0A, 0xFF} gives 0AFF.
				sb.Append(buf[i].ToString("X").PadLeft(2, '0'));
			}
			return sb.ToString();
		}


		internal int _BlockCount
		{
			set { this.m_BlockCount = value; }
		}

		internal int _BytesPerBlock
		{
			set { this.m_BytesPerBlock = value; }
		}

		internal byte[] _TagId 
		{
			// Stores a copy, so later changes to the caller's array do not reach this object.
			set {m_TagId = new byte[value.Length]; 
				Array.Copy(value, 0, m_TagId, 0, m_TagId.Length);
			}
		}

		private int m_BlockCount;
		private int m_BytesPerBlock;

		private byte[] m_TagId;
	}
}
