/*
 * Builds a one-byte request whose payload is 1 when scanning is enabled and 0 when it is disabled,
 * sent under the TAG_STORE_CLEAR command code. It reads the answer through SimpleReply.
 */
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Commands
{
	/// <summary>
	/// Enables or disables scanning for tags
	/// </summary>
    internal class SetScanning : BaseCommand
	{
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.TAG_STORE_CLEAR;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {

            // vals[0] must be a boxed bool; any other type throws InvalidCastException.
            bool enabled = (bool)vals[0];

            byte status;
            if (enabled)
                status = 1;
            else
                status = 0;

            // Uses the same framing as Beep: command byte, payload length 0x0001, the status byte,
            // then the zero slot handed to SetCheckSum.
            byte[] buffer = new byte[] { CommandByte, 0x00, 0x01, status, 0x00 };
            SetCheckSum(ref buffer);
            return buffer;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            return SimpleReply(Command, buffer, 5);
        }
    }
}
