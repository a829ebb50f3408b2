/*
 * Requests one device property by its numeric code and hands the reply to a PropertyManager, which
 * picks the parser for that property. The code goes out in bytes 3 and 4 of the request, and the
 * same offsets of the reply are read back to choose the parser.
 */
using System;
using System.Runtime.CompilerServices;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Properties;
using Jalsavex.IDBlue.Common.Protocols;


namespace Jalsavex.IDBlue.Common.Commands
{
    internal class GetProperty : BaseCommand
	{
        protected PropertyManager pm;

        public GetProperty()
        {
            pm = new PropertyManager();
        }

        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.GET_PROPERTY;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            // vals[0] must be a Property. Its code is split big-endian after the two-byte length
            // of 2, so code 0x0109 is sent as 0x01 then 0x09.
            Property property = (Property)vals[0];

            // Build GetProperty packet to which to append the CheckSum
            byte[] buffer = new Byte[] { CommandByte,
										 0x0, 
										 0x02,
										 (byte)((((int)property) & 0xFF00) >> 8),
										 (byte)(((int)property) & 0xFF),
										 0x0 };
            SetCheckSum(ref buffer);
            return buffer;
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // Rebuilds the 16-bit code from reply byte 3 (high) and byte 4 (low), mirroring the
            // request layout.
            int val = ((int)buffer[3] << 8 | (int)buffer[4]);
            Property p = (Property)val;

            Response retval = pm.ProcessResponse(p, buffer);
            return retval;
        }
    }
}
