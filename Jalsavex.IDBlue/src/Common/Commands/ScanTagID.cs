/*
 * Requests the ID of the tag in the reader's field with a payload-free frame, and returns that ID
 * from the reply as a ByteArrayResponse.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Scan for the Tag ID</summary>
    internal class ScanTagID : BaseCommand
    {
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.TAG_ID;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            return SimpleCommand(Command);
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // Everything between the 3-byte header and the checksum is the ID, with no status
            // byte: a 12-byte reply gives an 8-byte ID.
            int idLength = buffer.Length - headerBytes - footerBytes;

            byte[] idBytes = new byte[idLength];
            Array.Copy(buffer, 3, idBytes, 0, idLength);
            // Passing this ID to ReadBlock, which reverses it again, sends the bytes in the order
            // the reader returned them.
            idBytes = SwapBytesInBuffer(idBytes);
            // The status is always Ok.
            ByteArrayResponse response = new ByteArrayResponse(buffer, CommandStatus.Ok, Definitions.CMD.TAG_ID);
            response.data = idBytes;

            return response;
        }
    }
}
