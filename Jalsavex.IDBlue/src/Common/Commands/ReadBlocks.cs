/*
 * Reads a run of blocks from one tag. The request carries the reversed tag ID, a start block and a
 * block count. The reply is split into the tag ID and a list of equally sized Block objects.
 */
using System;
using System.Collections;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Command to read mutliple blocks from the tag</summary>
	internal class ReadBlocks : BaseCommand
	{
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.READ_BLOCKS;
            }
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // The tag ID length comes from the active protocol, since the reply carries no
            // separate length for it.
            int tagIdLength = IRfidProtocol.GetProtocolByType(protocol.Protocol).TagIdLength;
            byte[] tagId = new byte[tagIdLength];
            Array.Copy(buffer, 3, tagId, 0, tagIdLength);
            tagId = SwapBytesInBuffer(tagId);

            // Reply layout: header, tag ID, two bytes before the data (the second holds the block
            // count), the data, then the checksum. For an 8-byte ID and four 4-byte blocks the
            // reply is 30 bytes: data length 30-3-8-1-2 = 16 from index 13, with the count at
            // index 12.
            byte[] blockBytes = new byte[buffer.Length -
                                         headerBytes -
                                         tagIdLength -
                                         footerBytes -
                                         lengthBytes];
            Array.Copy(buffer, tagIdLength + headerBytes + 2 /* length header */, blockBytes, 0, blockBytes.Length);
            int blockCount = buffer[tagIdLength + headerBytes + 1];
            // Block size is derived from the data length, not from the blockSize constant. Bytes
            // left over by the integer division are dropped, and a count of zero throws
            // DivideByZeroException.
            int blockSize = blockBytes.Length/blockCount;

            // The status is set to Ok without reading the byte before the count.
            ReadBlocksResponse response = new ReadBlocksResponse(buffer, CommandStatus.Ok, this.Command);
            response.tagId = tagId;
            response.dataList = new ArrayList();

            for (int i = 0; i < blockCount; i++)
            {
                byte[] rawBlock = new byte[blockSize];
                Array.Copy(blockBytes, i * blockSize, rawBlock, 0, rawBlock.Length);
                response.dataList.Add(new Block(rawBlock));
            }

            return response;
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            byte[] tagId = (byte[])vals[0];
            int blockNum = (int)vals[1];
            int numBlocks = (int)vals[2];

            // Request: header, tag ID, start block, block count and checksum; the length field is
            // the tag ID length plus 2.
            byte[] command = new byte[headerBytes + tagId.Length + footerBytes + blkIdxBytes + blkCntBytes];
            SetCommonComponents(command, CommandByte, tagId);
            command[dataIndex + tagId.Length] = (byte)blockNum;
            command[dataIndex + tagId.Length + blkIdxBytes] = (byte)numBlocks;
            Array.Copy(GetLengthBytes(tagId.Length + blkIdxBytes + blkCntBytes), 0, command, lengthIndex, lengthBytes);
            SetCheckSum(ref command);

            return command;
        }
    }
}
