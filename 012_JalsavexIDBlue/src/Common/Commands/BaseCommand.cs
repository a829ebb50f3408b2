using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Lowlevel;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Summary description for BaseCommand.
    /// </summary>
    internal abstract class BaseCommand
    {
        // Set this flag to check for NACK. The defult is false so no NACK checking
        // is performed, but if no exception is thrown, it is assumed that NACK is
        // unexpected.

        protected bool expectedNack = false;

        public virtual bool ExpectedNack { get { return expectedNack; } }

        // Get the XAggro command byte

        public abstract Definitions.CMD Command { get; }

        // Prepare XAggro transport buffer

        public abstract byte[] GenerateRequest(params object [] vals);

        // Convert To XAggro command

        public static implicit operator Definitions.CMD(BaseCommand cmd)
        {
            return cmd.Command;
        }

        // Convert XAggro command to Byte

        public static implicit operator byte(BaseCommand cmd)
        {
            return cmd.CommandByte;
        }

        // Convenience function to get the encoded command Byte

        protected byte CommandByte
        {
            get
            {
                return (byte)((Definitions.CMD)(Command));
            }
        }

        // Process RX'd XAggro buffer. If any transport-level errors occur, the response
        // class will reflect the problem. NackResponseException and IDBlueExceptions may
        // also be thrown by the response constructors for problems associated with the
        // convenient data representation of the request.

        public abstract Response ProcessResponse(IRfidProtocol protocol, byte [] buffer);

        // Some commands will allow only a limited valid result set. In that case they should
        // override this function. Other commands can safely return true.

        internal virtual bool ValidResult { get { return true; } }

        // Perform a simple request/response exchange.

        public Response SimpleReply(Definitions.CMD cmdVal, byte[] buffer, int fixedOffsetToStatusField)
        {
            // Too short to hold the status byte, so the generic response decoder works out the
            // error.
            if (buffer.Length <= fixedOffsetToStatusField)
            {
                // See what happened and throw an appropriate exception

                return Response.ProcessResponse(buffer);
            }

            // The byte just before the status is its length; a length above 1 means text follows
            // the status.
            int len = buffer[fixedOffsetToStatusField - 1];
            Response resp;

            if (len == 1)
            {
                resp = new Response(buffer, (CommandStatus) buffer[fixedOffsetToStatusField], cmdVal);
            }

            else
            {
                // The text runs from just after the status byte for len - 1 bytes; a buffer
                // shorter than that throws.
                resp = new StringResponse(buffer, (CommandStatus) buffer[fixedOffsetToStatusField], cmdVal);
                ((StringResponse)resp).message = System.Text.Encoding.ASCII.GetString(buffer, fixedOffsetToStatusField + 1, len - 1);
            }

            return resp;
        }

        // Perform a simple request by the XAggro firmware. Many commands contain no fields and
        // fit this pattern.

        public byte[] SimpleCommand(Definitions.CMD cmdVal)
        {
            // Three bytes: command, checksum and length 0.
            byte[] buffer = new byte[] { (byte) cmdVal,
										0x00,
										0x00 };

            // Set the checksum

            SetCheckSum(ref buffer);

            return buffer;
        }

        // Set the checksum on any command before transmitting to the XAggro device

        public static void SetCheckSum(ref byte [] message)
        {
            // LSB Sum Method

            // Set the checksum to zero before calculation

            message[1] = 0;

            // Do the LSB sum

            int sum = 0;
            // Byte 1 is zeroed first, so it does not count toward its own sum. For { 0x11, 0, 0 }
            // the checksum is 0x11.
            for (int i = 0; i < message.Length; i++)
                sum += message[i];

            message[1] = (byte)(sum & 0xFF);
        }
    } // BaseCommand
} // Namespace Jalsavex.IDBlue.Common.Commands
