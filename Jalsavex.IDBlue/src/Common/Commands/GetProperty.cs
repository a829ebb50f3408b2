/*
 * Reads a reader property. The request carries the property code as two big-endian bytes. In the
 * reply, the property code at bytes 3 and 4 selects how PropertyManager parses the rest into a
 * Response.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Properties;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Get a property</summary>
    internal class GetProperty : BaseCommand
    {
        /// <summary>
        /// Each instance holds its own PropertyManager, which does all value parsing for replies.
        /// </summary>
        protected PropertyManager pm;

        /// <summary>Constructor</summary>
        public GetProperty()
        {
            pm = new PropertyManager();
        }

        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.GET_PROPERTY;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            Property property = (Property)vals[0];
            // Frame: command, length 0x0002, the property code's high byte then low byte, and the
            // checksum slot. For example, code 0x0105 gives bytes 0x01, 0x05.
            byte[] command =
                { CommandByte,
                      0x00,
                      0x02,
                      (byte)(((int)property>>8) & 0xff),
                      (byte)(((int)property) & 0xff),
                      0x00
                };

            SetCheckSum(ref command);
            return command;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // The property is taken from the reply rather than the request, so the parsing follows
            // what the reader answered.
            int prop = (buffer[3]<<8) | (buffer[4]);
            Property property = (Property)prop;
            Response response = pm.ProcessResponse(property, buffer);
            return response;
        }
    }
}
