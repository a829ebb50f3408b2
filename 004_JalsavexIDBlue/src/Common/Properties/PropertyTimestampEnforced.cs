/*
 * Describes the EnforceTimestamp property, a boolean with property code 1, and handles its own
 * bytes. A get reply is decoded from byte 5, and a set request carries the two-byte property code
 * followed by one value byte.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
    internal class PropertyTimestampEnforced : PropertyMeta
    {
        public PropertyTimestampEnforced()
        {
            valueType = typeof(bool);
            valueSet = null;
            highInt = (int)1;
            lowInt = 0;
            propertyCode = 1;
            myProperty = Property.EnforceTimestamp;

        }

        internal override Response BuildGetResponse(byte[] buffer)
        {
            // Any nonzero byte 5 reads as true, so both 0x01 and the 0xFF written by
            // BuildSetRequest come back as true.
            Response r = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);

            (r as BoolResponse).data = (buffer[5] != 0);

            return r;
        }

        internal override byte[] BuildSetRequest(params object[] vals)
        {
            // The bool is taken from vals[1], not vals[0]; a missing entry or a non-bool throws.
            bool val = (bool)vals[1];

            byte v;
            if (val)
                v = 0xFF;
            else
                v = 0x00;

            // Seven bytes: 0x08 at index 0, length 3 at index 2 (code high, code low, value), and
            // indexes 1 and 6 left at zero. With code 1 the code bytes are 0x00 and 0x01.
            byte[] buffer = new byte[7];

            buffer[0] = 0x08;
            buffer[2] = 0x03;
            buffer[3] = (byte)((propertyCode >> 8) & 0xFF);
            buffer[4] = (byte)(propertyCode & 0xFF);
            buffer[5] = (byte)(v);

            return buffer;
        }
    }
}
