/*
 * Defines the shared frame layout and helpers for reader commands. Each request is a byte array
 * made of a command byte, a two-byte big-endian length, the payload, and a trailing XOR checksum
 * byte. Subclasses build requests in GenerateRequest and parse replies in ProcessResponse. They
 * fill the frame with SetCommonComponents and GetLengthBytes, then call SetCheckSum last so the
 * checksum covers the finished bytes. Beep is the smallest such command, with a one-byte payload
 * and the reply status at index 3.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Base class for all reader commands.
    /// </summary>
    internal abstract class BaseCommand
    {
        /// <summary>
        /// Payload starts at index 3, after the command byte at index 0 and the two length bytes at
        /// indices 1 and 2.
        /// </summary>
        protected const int dataIndex = 3;
        protected const int headerBytes = 3;
        /// <summary>
        /// The single trailing byte holds the checksum written by SetCheckSum.
        /// </summary>
        protected const int footerBytes = 1;
        protected const int blockSize = 4;
        protected const int TAG_ID = 0x01;
        protected const int READ_BLOCK = 0x12;
        protected const int READ_BLOCKS = 0x13;
        protected const int WRITE_BLOCK = 0x15;
        protected const int WRITE_BLOCKS = 0x16;
        protected const int SET_CONFIG = 0x26;
        protected const int GET_CONFIG = 0x27;
        protected const int SET_MODE_HEADER = 0x24;
        protected const int REQ_START = 0x80;
        protected const int REQ_DONE = 0x88;
        protected const int blkIdxBytes = 1;
        protected const int blkCntBytes = 1;
        protected const int lengthBytes = 2;
        /// <summary>
        /// The length field is lengthBytes bytes long from index 1, copied from GetLengthBytes high
        /// byte first.
        /// </summary>
        protected const int lengthIndex = 1;

        public abstract Definitions.CMD Command { get; }

        public abstract byte[] GenerateRequest(params object[] vals);

        /// <summary>
        /// By default, parsing a reply throws NotSupportedException; commands that expect a reply
        /// override this.
        /// </summary>
        public virtual Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            throw new NotSupportedException("This command does not implement protocol/buffer response");
        }

        /// <summary>
        /// The command enum value cast to a byte; values above 255 keep only their low eight bits.
        /// </summary>
        public byte CommandByte
        {
            get
            {
                return (byte)Command;
            }
        }

        /// <summary>
        /// Builds a request without payload, used by the following commands:  ScanTagID 
        ///                                                                      Load Default As Session
        ///                                                                      Save Session As Default
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns></returns>
        protected byte[] SimpleCommand(Definitions.CMD commandId)
        {
            // Four bytes: the command, a zero length field and the checksum slot. Because the
            // other bytes are zero, the checksum equals the command byte.
            byte[] command = {(byte)commandId, 0x00, 0x00, 0x00};
            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Writes only the command byte and the reversed tag ID starting at dataIndex. Callers
        /// still set the length field, any trailing payload and the checksum. command must be at
        /// least dataIndex + tagId.Length bytes long.
        /// </summary>
        protected static void SetCommonComponents(byte[] command, byte commandId, byte[] tagId)
        {
            command[0] = commandId;
            byte[] swappedBytes = SwapBytesInBuffer(tagId);
            Array.Copy(swappedBytes, 0, command, dataIndex, swappedBytes.Length);
        }

        /// <summary>
        /// XORs every byte, the last slot included, so that slot must be zero before the call or
        /// its value is folded in. Example: {0x13,0x00,0x02,0x05,0x00} gives 0x13^0x02^0x05 = 0x14
        /// in the last byte.
        /// </summary>
        protected static void SetCheckSum(ref byte[] command)
        {
            byte checkSum = 0x00;
            foreach (byte val in command)
            {
                checkSum = (byte)(checkSum ^ val);
            }
            command[command.Length - 1] = checkSum;
        }

        /// <summary>
        /// Returns a new reversed copy and leaves the input unchanged. Tag IDs are reversed when
        /// written into requests and again when read back from replies.
        /// </summary>
        protected static byte[] SwapBytesInBuffer(byte[] buffer)
        {
            byte[] swappedBytes = new byte[buffer.Length];
            for (int i = 0; i < buffer.Length; i++)
            {
                swappedBytes[i] = buffer[buffer.Length - i - 1];
            }
            return swappedBytes;
        }

        /// <summary>
        /// Big-endian: 9 gives {0x00,0x09} and 300 gives {0x01,0x2C}; bits above the low 16 are
        /// dropped.
        /// </summary>
        protected static byte[] GetLengthBytes(int length)
        {
            byte[] lenBytes = new byte[2];
            lenBytes[0] = (byte)(length >> 8);
            lenBytes[1] = (byte)(length);

            return lenBytes;
        }

        /// <summary>
        /// The reply is Ok only when the byte at statusIndex is exactly 1; any other value is
        /// Failed. A buffer shorter than statusIndex + 1 throws IndexOutOfRangeException.
        /// </summary>
        protected Response SimpleReply(Definitions.CMD commandId, byte[] buffer, int statusIndex)
        {
            CommandStatus status = CommandStatus.Failed;
            if (buffer[statusIndex] == 1)
            {
                status = CommandStatus.Ok;
            }
            else
            {
                status = CommandStatus.Failed;
            }
            Response response = new Response(buffer, status, commandId);

            return response;
        }
    }

    /// <summary>Beep command: sets the reader into a specific beep scenario</summary>
    internal class Beep : BaseCommand
    {
        /// <summary>
        /// Generates a beep command
        /// </summary>
        /// <param name="vals">vals[0] is the BeepType scenario</param>
        /// <returns>byte array containing the executable command</returns>
        public override byte[] GenerateRequest(params object[] vals)
        {
            // vals[0] must be a boxed BeepType, otherwise the cast throws InvalidCastException.
            BeepType beep = (BeepType)vals[0];
            byte bVal = (byte)beep;

            // Frame: command, length 0x0001, the beep value and the checksum slot.
            byte[] command =
                { CommandByte, 0x00, 0x01, bVal, 0x00 };

            SetCheckSum(ref command);
            return command;
        }

        /// <summary>
        /// Verifies whether the reader has correctly set the beep scenario
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            return SimpleReply(Command, buffer, 3); // status index is always 3
        }

        /// <summary>Constructor</summary>
        public Beep()
        {
        }

        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.BEEP;
            }
        }
    }
}
