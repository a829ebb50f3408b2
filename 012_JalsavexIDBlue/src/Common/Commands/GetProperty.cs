/*
 * Builds a GET_PROPERTY request that names one property, then hands the reply to a PropertyManager
 * that decodes the value for that property.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Properties;

namespace Jalsavex.IDBlue.Common.Commands
{
    class GetProperty : BaseCommand
    {
        public GetProperty() : base()
        {
            pm = new PropertyManager();
        }
        
        public override Definitions.CMD Command
        {
            get { return Definitions.CMD.GET_PROPERTY; }
        }

        public override byte[] GenerateRequest(params object [] vals)
        {
            // vals[0] is a Property enumeration indicating the sub-command

            Property prop = (Property) vals[0];

            // The bytes are the command, the checksum, a length of 2, the property code's high
            // byte and then its low byte, and a trailing zero, so Property 0x010C would go out as
            // 0x01, 0x0C.
            byte[] buffer = new byte[] { CommandByte,
										0x00,
										0x02,
										(byte) ((((int)prop) >> 8) & 0xFF),
										(byte) ((int)prop & 0xFF),
										0x00 };

            // Set the checksum

            SetCheckSum(ref buffer);

            return buffer;
        }

        public override Common.Commands.Responses.Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // The property code is read back from bytes 3 and 4 of the reply, big-endian, so the
            // decoder is chosen by the reply and not by the request.
            int temp = (((buffer[3]) << 8) | buffer[4]);

            // Create a response object containing the value for the
            // sub-command specified in the RX buffer

            Property prop = (Property) temp;

            Common.Commands.Responses.Response resp = pm.ProcessResponse(prop, buffer);

            return resp;
        }
        
        protected PropertyManager pm;

    }
}
