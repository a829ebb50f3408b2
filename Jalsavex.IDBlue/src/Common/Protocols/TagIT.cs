/*
 * Describes the TagIT protocol, with protocol code 0x02 and four-byte tag IDs. Unlike ISO15693 and
 * Inside, multi-block reads and writes here are loops of single-block driver calls, ReadBlock or
 * WriteBlock, one per block index. Each loop stops at the first failure and returns ReadFailed or
 * WriteFailed in place of the driver's own error code.
 */
using System;
using System.Collections;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Protocols
{
	/// <summary>
	/// Short sting of the Protocol.TagIt(TagIT-HF-I/TagIT-SLI-SL2) reader.
	/// </summary>
	internal class TagIT : IRfidProtocol
	{
		public TagIT()
		{
		}

		public override byte[] AnyInTag { get { return new byte[]{ 0,0,0,0 }; } }
		public override string Name { get {return "TagIT";} }
		public override RFIDProtocol Protocol { get { return RFIDProtocol.TAGIT; } }
		public override byte Code { get { return 0x02; } }
		public override int TagIdLength { get { return 4; } }
		public override ErrorCode ReadBlocks(byte[] tagId, int index, int count, out ArrayList blockArray)
		{
			blockArray = new ArrayList();

			// Reads blocks index through index+count-1. For example, index 3 with count 2 reads
			// blocks 3 and 4, and count 0 returns an empty list with Success.
			for (int i=index; i<(index+count); i++)
			{
				byte[] tId;
				Block block;
				ErrorCode err = m_Driver.ReadBlock(out tId, tagId, i, out block);
				if (err == ErrorCode.Success)
				{
					blockArray.Add(block);
				}
				else
				{
					blockArray = null; // so the app doesn't get confused.
					// Blocks already read before the failure are lost along with the list.
					return ErrorCode.ReadFailed;
				}
			}
			return ErrorCode.Success;
		}
		public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray)
		{
			blockArray = new ArrayList();

			for (int i=index; i<(index+count); i++)
			{
				byte[] tId;
				Block block;
				ErrorCode err = m_Driver.ReadBlock(out tId, AnyInTag, i, out block);
				if (err == ErrorCode.Success)
				{
					blockArray.Add(block);
				}
				else
				{
					blockArray = null; // so the app doesn't get confused.
					return ErrorCode.ReadFailed;
				}
			}
			return ErrorCode.Success;
		}
		public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId)
		{
			// Starts as null so that a zero count still assigns it. After the loop it holds the ID
			// reported by the last ReadBlock call.
			tagId = null;
			blockArray = new ArrayList();
			for (int i=index; i<(index+count); i++)
			{
				Block block;
				ErrorCode err = m_Driver.ReadBlock(out tagId, AnyInTag, i, out block);
				if (err == ErrorCode.Success)
				{
					blockArray.Add(block);
				}
				else
				{
					blockArray = null; // so the app doesn't get confused.
					return ErrorCode.ReadFailed;
				}
			}
			return ErrorCode.Success;
		}

		public override ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray)
		{
			byte[] tId;
			// Block i takes list item i-index, so index 5 with three items writes blocks 5, 6 and
			// 7 from items 0, 1 and 2.
			for (int i=index; i<(index+blockArray.Count); i++)
			{
				ErrorCode err = m_Driver.WriteBlock(out tId, tagId, i, (Block)blockArray[i-index]);
				// Blocks written before a failing one stay written on the tag.
				if (err != ErrorCode.Success) return ErrorCode.WriteFailed;
			}
			return ErrorCode.Success;
		}
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray)
		{
			byte[] tId;
			for (int i=index; i<(index+blockArray.Count); i++)
			{
				ErrorCode err = m_Driver.WriteBlock(out tId, AnyInTag, i, (Block)blockArray[i-index]);
				if (err != ErrorCode.Success) return ErrorCode.WriteFailed;
			}
			return ErrorCode.Success;
		}
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId)
		{
			tagId = null;
			for (int i=index; i<(index+blockArray.Count); i++)
			{
				// tagId ends up with the ID reported by the last WriteBlock call made.
				ErrorCode err = m_Driver.WriteBlock(out tagId, AnyInTag, i, (Block)blockArray[i-index]);
				if (err != ErrorCode.Success) return ErrorCode.WriteFailed;
			}
			return ErrorCode.Success;
		}
	}
}
