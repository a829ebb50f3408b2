/*
 * Public, read-only description of a tag: its ID bytes, block count and bytes per block. The
 * driver fills these in through internal setters that can only be written, and ToString prints
 * them on one line.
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
		public int BlockCount			{ get { return m_BlockCount;	  } }
		public int BytesPerBlock		{ get { return m_BytesPerBlock;   } }
		public byte[] TagId				{ get { return m_TagId;           } }

        private int m_BlockCount;
        private int m_BytesPerBlock;
        private byte[] m_TagId;

        // Used internally by the driver

        internal int _BlockCount        { set { m_BlockCount = value; } }
        internal int _BytesPerBlock     { set { m_BytesPerBlock = value; } }
        /// <summary>
        /// Stores a copy of the bytes, so the caller's array can change afterwards; value must not
        /// be null.
        /// </summary>
        internal byte[] _TagId          
        {
            set
            {
                // Don't copy the reference, copy the buffer contents.

                m_TagId = new byte[value.Length];
                Array.Copy(value, 0, m_TagId, 0, m_TagId.Length);
            }
        } 

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // When no tag ID has been set, the object's default type-name text is returned
            // instead.
            if (m_TagId == null)
            {
                sb.Append(base.ToString());

                return sb.ToString();
            }

            // An ID of {0x0A, 0xFF} with 8 blocks and 4 bytes per block prints as "Tag ID: 0AFF,
            // Block Count = 8, Bytes per Block = 4".
            sb.Append("Tag ID: " + ConvertBuffer(m_TagId));
            sb.Append(", Block Count = " + m_BlockCount);   
            sb.Append(", Bytes per Block = " + m_BytesPerBlock);   
   
            return sb.ToString();
        }

        private static string ConvertBuffer(byte[] buf)
        {
            StringBuilder sb = new StringBuilder();

            for(int i = 0; i < buf.Length; i++)
            {
                // PadLeft makes 0x0A print as 0A instead of A.
                sb.Append(((byte) buf[i]).ToString("X").PadLeft(2, '0'));
            }

            return sb.ToString();
        }
    }
}
