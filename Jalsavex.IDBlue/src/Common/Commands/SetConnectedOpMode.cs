/*
 * Builds frames that set how the reader acts while connected. Each frame carries property code 5,
 * a mode byte and, for block modes, a block number and block data. Each case lays out a complete
 * frame with a fixed first byte of 0x08, its own length byte at index 2 and a zero checksum slot,
 * which SetCheckSum then fills. The reader's reply is judged by its byte at index 5.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Set the connected-mode operation</summary>
    internal class SetConnectedOpMode : BaseCommand
    {
        /// <summary>
        /// Split big-endian into bytes 3 and 4, giving 0x00 and 0x05.
        /// </summary>
        private ushort propertyCode = 5;

        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.BUTTON;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            // vals[0] must be a boxed ConnectedOpMode, otherwise the cast throws
            // InvalidCastException.
            ConnectedOpMode opMode = (ConnectedOpMode)vals[0];
            byte[] buffer;
            switch (opMode)
            {
                case ConnectedOpMode.REACTIVE:
                    // Length 3 covers the two property-code bytes plus mode byte 0x01.
                    buffer = new byte[] { 
                                            0x08, 
                                            0x00, 
                                            0x03, 
                                            (byte)(propertyCode>>8), 
                                            (byte)(propertyCode), 
                                            0x01,
                                            0x00 };
                    break;
                case ConnectedOpMode.TAGID:
                    // Same layout as REACTIVE, but with mode byte 0x03.
                    buffer = new byte[] { 
                                            0x08, 
                                            0x00, 
                                            0x03, 
                                            (byte)(propertyCode>>8), 
                                            (byte)(propertyCode), 
                                            0x03,
                                            0x00 };
                    break;
                case ConnectedOpMode.READ_BLOCK:
                    // Any value whose text parses as 0 to 255 is accepted; other text throws
                    // FormatException or OverflowException.
                    byte blkNo = Byte.Parse(vals[1].ToString());
                    // Length 4 adds the block number after mode byte 0x04.
                    buffer = new byte[] { 
                                            0x08, 
                                            0x00, 
                                            0x04, 
                                            (byte)(propertyCode>>8), 
                                            (byte)(propertyCode), 
                                            0x04,
                                            blkNo,
                                            0x00 };
                    break;
                case ConnectedOpMode.WRITE_BLOCK:
                    byte blkNum = Byte.Parse(vals[1].ToString());
                    Block data = (Block)vals[2];
                    // A null block or null Data is replaced with four zero bytes, so the frame
                    // always carries four data bytes. The temporary buffer is then replaced by the
                    // frame below.
                    if (data == null || data.Data == null)
                    {
                        buffer = new byte[4];
                        data = new Block(buffer);
                    }
                    // Length 8 covers the property code, mode 0x05, the block number and four data
                    // bytes. Only the first four Data bytes are sent, and a shorter Data throws
                    // IndexOutOfRangeException.
                    buffer = new byte[] { 
                                            0x08, 
                                            0x00, 
                                            0x08, 
                                            (byte)(propertyCode>>8), 
                                            (byte)(propertyCode), 
                                            0x05,
                                            blkNum,
                                            data.Data[0],
                                            data.Data[1],
                                            data.Data[2],
                                            data.Data[3],
                                            0x00};
                    break;
                default:
                    // Any other mode value throws ArgumentException.
                    throw new ArgumentException("Unknown connected mode: " + opMode.ToString());
            }
            SetCheckSum(ref buffer);

            return buffer;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // For this reply the status sits at index 5, and only 1 counts as Ok.
            return SimpleReply(Command, buffer, 5);
        }
    }
}
