/*
 * Reads one block from a tag addressed by its ID. GenerateRequest sends the reversed tag ID and a
 * block number. ProcessResponse splits the reply into the tag ID, a status byte and the block
 * bytes.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Read block from the tag</summary>
	internal class ReadBlock : BaseCommand
	{
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.READ_BLOCK;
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

            // Reply layout: 3-byte header, tag ID, one status byte, block data, checksum. With an
            // 8-byte ID and a 17-byte reply, the block is 17-3-1-8-1 = 4 bytes, copied from index
            // 12.
            byte[] blockBytes = new byte[buffer.Length - 
                                         headerBytes - 
                                         1 /* status byte */ -
                                         tagIdLength -
                                         footerBytes];
            Array.Copy(buffer, tagIdLength + headerBytes + 1, blockBytes, 0, blockBytes.Length);
            
            // The status is set to Ok without reading the status byte.
            ReadBlockResponse response = new ReadBlockResponse(buffer, CommandStatus.Ok, this.Command);
            response.tagId = tagId;
            response.data = new Block(blockBytes);

            return response;
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            byte[] tagId = (byte[])vals[0];
            int blockNum = (int)vals[1];

            // Request is header, tag ID, block number and checksum: 13 bytes for an 8-byte ID,
            // with a length field of 9.
            byte[] command = new byte[headerBytes + tagId.Length + footerBytes + blkIdxBytes];
            SetCommonComponents(command, CommandByte, tagId);
            // Block numbers above 255 keep only their low byte.
            command[dataIndex + tagId.Length] = (byte)blockNum;
            Array.Copy(GetLengthBytes(tagId.Length + blkIdxBytes), 0, command, lengthIndex, lengthBytes);
            SetCheckSum(ref command);

            return command;
        }
    }
}
