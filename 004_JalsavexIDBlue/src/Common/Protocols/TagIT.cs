/*
 * Implements TagIT block reads and writes by calling the driver once per block, with either a
 * caller's tag ID or AnyInTag in its place. Each loop stops at the first failed driver call. A
 * failed read returns ReadFailed with a null list, discarding blocks already read. A failed write
 * returns WriteFailed, and the earlier blocks have already been written.
 */
using System.Collections;

namespace Jalsavex.IDBlue.Common.Protocols
{
	internal class TagIT : IRfidProtocol
	{
		public TagIT() { }

		public override byte[] AnyInTag
		{
			get 
            {
                // A new four-byte array, matching TagIdLength, is made on every get, so a change a
                // caller makes to one array does not reach the next.
                byte[] retVal = new byte[4];

                return retVal;
			}
		}

        public override string Name
        {
            get
            {
                return "TagIT";
            }
        }

		public override RFIDProtocol Protocol
		{
			get
			{
				return RFIDProtocol.TAGIT;
			}
		}

		public override byte Code
		{
			get
			{
				return 0x02;
			}
		}

		public override int TagIdLength
		{
			get
			{
				return 4;
			}
		}

		public override ErrorCode ReadBlocks(byte[] tagId, int index, int count, out ArrayList blockArray)
		{
			Block b;
            byte[] bytes;
			blockArray = new ArrayList();

            // Reads blocks index through index + count - 1; for example, index 2 and count 3 read
            // blocks 2, 3 and 4. A count of zero returns an empty list with Success.
            for (int i = index; i < index + count; i++)
			{
				// The bytes the driver returns through its first out argument are not used by this
				// overload.
				if (m_Driver.ReadBlock(out bytes, tagId, i, out b) == ErrorCode.Success)
				{
					blockArray.Add(b);
				}
				else
				{
					blockArray = null;
					return ErrorCode.ReadFailed;
				}
			}
			return ErrorCode.Success;
		}

		public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray)
		{
			Block b;
			blockArray = new ArrayList();
            byte[] bytes;
			for (int i = index; i < index + count; i++)
			{
                if (m_Driver.ReadBlock(out bytes, AnyInTag, i, out b) == ErrorCode.Success) 
				{
					blockArray.Add(b);
				}
				else
				{
					blockArray = null;
					return ErrorCode.ReadFailed;
				}
			}
			return ErrorCode.Success;
		}
        public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId)
        {
            tagId = null;
            Block b;
            blockArray = new ArrayList();            
            for (int i = index; i < index + count; i++)
            {
                // tagId is overwritten on each call, so after success it holds what the last read
                // returned; with a count of zero it stays null.
                if (m_Driver.ReadBlock(out tagId, AnyInTag, i, out b) == ErrorCode.Success)
                {
                    blockArray.Add(b);
                }
                else
                {
                    blockArray = null;
                    return ErrorCode.ReadFailed;
                }
            }
            return ErrorCode.Success;
        }
		
		public override ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray)
		{
			// Block i is taken from list position i - index; for index 5 and two blocks, block 5
			// gets element 0 and block 6 gets element 1.
			for (int i = index; i < index + blockArray.Count; i++)
			{
				byte[] bytes;
				if ((m_Driver.WriteBlock(out bytes, tagId, i, (Block)blockArray[i - index])) != ErrorCode.Success)
					return ErrorCode.WriteFailed;
			}
			return ErrorCode.Success;
		}
		
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray)
		{
			for (int i = index; i < index + blockArray.Count; i++)
			{
				byte[] bytes;
				if ((m_Driver.WriteBlock(out bytes, AnyInTag, i, (Block)blockArray[i - index])) != ErrorCode.Success)
					return ErrorCode.WriteFailed;
			}
			return ErrorCode.Success;
		}
        public override ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId)
        {
            tagId = null;
            for (int i = index; i < index + blockArray.Count; i++)
            {
                // As in the matching read overload, tagId ends up holding the last write's output,
                // or null when the list is empty.
                if ((m_Driver.WriteBlock(out tagId, AnyInTag, i, (Block)blockArray[i - index])) != ErrorCode.Success)
                    return ErrorCode.WriteFailed;
            }
            return ErrorCode.Success;
        }
	}
}
