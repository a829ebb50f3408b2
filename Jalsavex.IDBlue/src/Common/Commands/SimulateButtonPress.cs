/*
 * Makes the reader act as if its button were pressed by sending a fixed one-byte payload of 0x04,
 * and reads success from byte 3 of the reply.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Simulate a button press</summary>
    internal class SimulateButtonPress : BaseCommand
	{
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.TEST_OPERATION;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            // Any vals are ignored. The frame is always the command, length 0x0001, 0x04 and the
            // checksum.
            byte[] command =
                { CommandByte, 0x00, 0x01, 0x04, 0x00 };

            SetCheckSum(ref command);
            return command;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            return SimpleReply(Command, buffer, 3);
        }
    }
}
