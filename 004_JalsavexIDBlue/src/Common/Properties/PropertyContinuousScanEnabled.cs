/*
 * Describes the ContinuousScanEnable property as a boolean with property code 0x00. It decodes the
 * value from byte 5 of a GET_PROPERTY reply and encodes a new value into a seven-byte set request.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
    internal class PropertyContinuousScanEnabled : PropertyMeta
    {
        public PropertyContinuousScanEnabled(): base()
        {
            valueType = typeof(bool);
            valueSet = null;

            highInt = 1;
            lowInt = 0;

            propertyCode = 0x00;

            myProperty = Property.ContinuousScanEnable;			
        }

        #region IPropertyMeta Members

        internal override Response BuildGetResponse(byte[] buffer)
        {
            // Any nonzero byte at index 5 of the reply reads as true, and zero reads as false.
            Response retVal = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);

            (retVal as BoolResponse).data = buffer[5] != 0x00;

            return retVal;
        }

        internal override byte[] BuildSetRequest(params object[] vals)
        {

            // vals[0] is not read. The new value must be a boxed bool in vals[1]; true goes out as
            // 0xFF and false as 0x00.
            bool boolVal = ((bool)(vals[1]));
            byte b;

            if (boolVal)
                b = 0xFF;
            else
                b = 0x00;

            // With property code 0x00, both code bytes at indexes 3 and 4 are zero, and the value
            // byte sits at index 5.
            byte[] return_buffer =
                new byte[]{0x08, 0x00, 0x03, (byte)((propertyCode >> 8) & 0xFF),
                             (byte)(propertyCode & 0xFF), b, 0x00};
            
            return return_buffer;
        }


        #endregion IPropertyMeta Members
    }
}
