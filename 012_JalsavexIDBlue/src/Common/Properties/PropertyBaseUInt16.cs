using System;

using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
    /// <summary>
    /// Base for properties whose value travels as two bytes, high byte first.
    /// </summary>
    class PropertyBaseUInt16 : PropertyMeta
    {
        internal override byte[] BuildSetRequest(params object[] vals)
        {
            // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
            UInt16 val = Convert.ToUInt16(vals[1]);                 // Convert to an UInt16 for XAggro serialization
            // Length 4 counts two code bytes and two value bytes; for example 0x1234 is sent as
            // 0x12 then 0x34.
            byte[] buffer = new byte[] { (byte) Definitions.CMD.SET_PROPERTY,
									    0x00,
                                        0x04,
                                        (byte) ((propertyCode>>8) & 0xFF),
                                        (byte) (propertyCode & 0xFF),
                                        (byte) ((val>>8) & 0xFF),
                                        (byte) (val & 0xFF),
                                        0x00 };

            return buffer;
        }

        internal override Response BuildGetResponse(byte[] buffer)
        {
            Response resp = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);

            // Decode the 2 bytes of the integer they are already in network order
            // but XAggro stores the bytes within its own buffer

            UInt16 valH = buffer[5];
            UInt16 valL = buffer[6];
            // Bytes 0x01 and 0x2C at offsets 5 and 6 give 300.
            UInt16 val = (UInt16) ((valH << 8) | valL);
            (resp as IntegerResponse).number = val;


            return resp;
        }
    }
}
