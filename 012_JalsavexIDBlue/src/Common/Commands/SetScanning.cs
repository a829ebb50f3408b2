/*
 * Encodes a one-byte flag that turns scanning on or off into a request, then reads the status from
 * the reply.
 */
using System.Windows.Forms;

using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Lowlevel;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Summary description for SetScanning.
    /// </summary>
    class SetScanning : BaseCommand
    {
        public override Definitions.CMD Command
        {
            // TAG_STORE_CLEAR has the same value as SET_SCANNING (0x32), so the command byte sent
            // is the same.
            get { return Definitions.CMD.TAG_STORE_CLEAR; }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            bool turnScanOn = (bool)vals[0];
            
            byte scanFlag;

            if (turnScanOn)
            {
                scanFlag = 0x01;
            }

            else
            {
                scanFlag = 0x00;
            }

            // The bytes are the command, the checksum, a length of 1, the flag and a trailing
            // zero; turning scanning on gives a checksum of 0x32 + 0x01 + 0x01 = 0x34.
            byte[] buffer = new byte[] { CommandByte,
									  0x00,
									  0x01,
									  scanFlag,
									  0x00 };


            SetCheckSum(ref buffer);
            return buffer;
        }

        public override Common.Commands.Responses.Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // Here the length byte is read at index 4 and the status at index 5.
            return SimpleReply(Command, buffer, 5);
        }

    }
}
