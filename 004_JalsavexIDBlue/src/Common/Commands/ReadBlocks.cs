/*
 * Reads a run of consecutive blocks from one tag. GenerateRequest frames the tag ID, start index
 * and count, and ProcessResponse restores the ID's byte order and splits the reply data into equal
 * Block objects.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands 
{
	/// <summary>
	/// Summary description for ReadBlocks.
	/// </summary>
	internal class ReadBlocks : BaseCommand 
	{
		public override Definitions.CMD Command { get { return Definitions.CMD.READ_BLOCKS; } }

		public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer) 
		{
			//Tag ID length in bytes
			int tagIdLength = IRfidProtocol.GetProtocolByType(protocol.Protocol).TagIdLength;
			
			//Extract tag id bytes from buffer
			byte[] tagId = new byte[tagIdLength];
			Array.Copy(buffer, dataIndex,	tagId, 0, tagIdLength);
			tagId = BaseCommand.SwapBytesInBuffer(tagId);
			
			// Reply layout is header, tag ID, block index, block count, data, checksum. The data
			// leaves out everything before it and the final checksum, e.g. an 8-byte ID and two
			// 4-byte blocks give a 22-byte reply holding 8 data bytes.
			byte[] dataBlocks = new byte[buffer.Length - dataIndex - tagIdLength - blkIdxBytes - 2];
			Array.Copy(buffer, dataIndex + tagIdLength + 2, dataBlocks, 0, dataBlocks.Length);

			int blockCount = buffer[dataIndex+ tagIdLength + blkIdxBytes];

			// Each block gets an equal share, so 8 data bytes over a count of 2 gives 4 bytes per
			// block.
			int dataBlockLen = dataBlocks.Length / blockCount;

			ReadBlocksResponse r = new ReadBlocksResponse(buffer, CommandStatus.Ok, this.Command);
			r.tagId = tagId;
			r.dataList = new System.Collections.ArrayList();
			
			for (int idx=0; idx < blockCount; idx++) 
			{
				byte[] xferBytes = new byte[dataBlockLen];
				Array.Copy(dataBlocks, idx*dataBlockLen, xferBytes, 0, xferBytes.Length);
				r.dataList.Add(new Block(xferBytes));
			}

			return r;
		}

		public override byte[] GenerateRequest(params object[] vals) 
		{
			byte[] tagId = (byte[])vals[0];
			int idx = (int)vals[1];
			int count = (int)vals[2];
			
			// Header, ID, index, count and checksum make 14 bytes for an 8-byte ID; the length
			// field holds the ID length plus 2, here 0x00 0x0A.
			byte[] command = new byte[dataIndex + 
			                          tagId.Length + 
			                          blkIdxBytes + 
			                          blkCntBytes +
                                      footerBytes
                                      ];
								

			SetCommonComponents(command, this.CommandByte, tagId);
			
			command[dataIndex + tagId.Length]							= (byte)idx;
			command[dataIndex + tagId.Length + blkIdxBytes]				= (byte)count;
			Array.Copy(BaseCommand.GetLengthBytes(tagId.Length + 2),0,command,lengthIndex,lengthBytes);

			BaseCommand.SetCheckSum(ref command);
			return command;
		}
	}
}
