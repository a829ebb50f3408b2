/*
 * Builds a request that sends Definitions.CMD.BEEP with a chosen BeepType as its single payload
 * byte. It treats the reply as a plain acknowledgement through SimpleReply.
 */
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Provide Beep command.
    /// </summary>
    internal class Beep : BaseCommand
    {
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.BEEP;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            // vals[0] must be a BeepType. An empty array or a value of another type throws before
            // any bytes are built.
            BeepType beeptype = (BeepType)vals[0];

            byte cmd = (byte)beeptype;
            // Layout is the command byte, then a two-byte big-endian payload length of 1, then the
            // BeepType value, then a trailing zero slot that SetCheckSum receives by ref.
            byte[] buffer = new byte[] { CommandByte, 0x00, 0x01, cmd, 0x00 };
            SetCheckSum(ref buffer);
            return buffer;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            return SimpleReply(Command, buffer, 3);
        }
    }
}
