/*
 * Describes the Buzzer property as a boolean with property code 0x07. It reads the value from a
 * GET_PROPERTY reply and encodes a new value into a seven-byte set request.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
    internal class PropertyBuzzerEnabled : PropertyMeta
    {
        public PropertyBuzzerEnabled()
        {
            valueType = typeof(bool);
            valueSet = null;

            highInt = 1;
            lowInt = 0;

            propertyCode = 0x07;

            myProperty = Property.Buzzer;
        }

        #region IPropertyMeta members

        internal override Response BuildGetResponse(byte[] buffer)
        {
            // Only byte 5 of the reply is read, and any nonzero value there counts as true.
            Response retVal = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);

            (retVal as BoolResponse).data = buffer[5] != 0x00;

            return retVal;
        }

        internal override byte[] BuildSetRequest(params object[] vals)
        {
            // vals[0] is not read. The value comes from vals[1], which must be a boxed bool or the
            // cast throws; true is sent as 0xFF and false as 0x00.
            bool boolVal = ((bool)(vals[1]));
            byte b;

            if (boolVal)
                b = 0xFF;
            else
                b = 0x00;

            // Bytes 3 and 4 carry the property code with the high byte first, so 0x07 becomes
            // 0x00, 0x07; byte 5 carries the value.
            byte[] return_buffer =
                new byte[]{0x08, 0x00, 0x03, 
                              (byte)((propertyCode >> 8) & 0xFF),
                              (byte)(propertyCode & 0xFF), b, 0x00};
            
            return return_buffer;
        }
        #endregion IPropertyMeta members
    }
}
