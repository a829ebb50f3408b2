/*
 * Turns the reader's scanning on or off with a one-byte payload of 1 or 0, and reads success from
 * byte 5 of the reply.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Turn on/off the scanning</summary>
    internal class SetScanning : BaseCommand
    {
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.TAG_STORE_CLEAR;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            // vals[0] must be a boxed bool, otherwise the cast throws InvalidCastException.
            bool bitVal = (bool)vals[0];
            byte val;

            if (bitVal)
                val = 0x01;
            else
                val = 0x00;

            // Frame: command, length 0x0001, the on/off byte and the checksum slot.
            byte[] command =
                { CommandByte, 0x00, 0x01, val, 0x00 };

            SetCheckSum(ref command);
            return command;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            return SimpleReply(Command, buffer, 5); // status is always 5 for this command
        }
    }
}
