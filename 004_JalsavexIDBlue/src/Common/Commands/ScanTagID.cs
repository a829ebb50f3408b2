/*
 * Builds the request that asks for a tag ID, and turns the reply into a ByteArrayResponse holding
 * the ID bytes after SwapBytesInBuffer has processed them.
 */
using System;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Commands
{
    internal class ScanTagID : BaseCommand
    {
        public ScanTagID()
        {
        }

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
            // The ID is everything after the first three bytes except the last byte; a 12-byte
            // reply gives an 8-byte ID copied from indexes 3 through 10. A reply shorter than four
            // bytes gives a negative length, and the array allocation throws.
            int received_tagid_len = buffer.Length - 3 - 1;
            byte[] received_tagid = new byte[received_tagid_len];

            System.Array.Copy(buffer, 3, received_tagid, 0, received_tagid_len);
            received_tagid = SwapBytesInBuffer(received_tagid);

            // The status is always Ok; nothing in the reply is checked here.
            ByteArrayResponse retVal =
                new ByteArrayResponse(buffer, CommandStatus.Ok, Definitions.CMD.TAG_ID);
            retVal.data = received_tagid;
            return retVal;
        }

    }
}
