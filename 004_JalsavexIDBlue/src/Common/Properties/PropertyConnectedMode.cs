/*
 * Describes the ConnectedMode property, whose allowed values are the ConnectedOpMode names, using
 * property code 0x05. It converts between those enum values and the single value byte used in set
 * requests and GET_PROPERTY replies.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Properties
{
    internal class PropertyConnectedMode : PropertyMeta
    {
        public PropertyConnectedMode()
        {
            valueType = typeof(ConnectedOpMode);
            highInt = 0;
            lowInt = 0;
            valueSet = CtxEnum.GetNames(typeof(ConnectedOpMode));
            propertyCode = 0x05;
            myProperty = Property.ConnectedMode;            
        }

        #region IPropertyMeta Members

        internal override byte[] BuildSetRequest(params object[] vals)
        {
            // vals[1] may be the enum value itself or its name, because its ToString text is what
            // gets parsed, ignoring case.
            ConnectedOpMode mode = (ConnectedOpMode)CtxEnum.Parse(typeof(ConnectedOpMode), (string)(vals[1].ToString()), true);

            // The mode's integer value is truncated to one byte at index 5, after the property
            // code, which is split high byte first across indexes 3 and 4.
            byte[] return_buffer =
                new byte[]{0x08, 0x00, 0x03, (byte)((propertyCode >> 8) & 0xFF),
                             (byte)(propertyCode & 0xFF), (byte)(int)(mode), 0x00};

            return return_buffer;
        }

        internal override Response BuildGetResponse(byte[] buffer)
        {
            Response retVal = new ConnectedOpModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);

            // Byte 5 is looked up as a ConnectedOpMode name, and that name is parsed back into the
            // enum value stored in the response.
            byte val = buffer[5];

            ConnectedOpMode opMode = (ConnectedOpMode)CtxEnum.Parse(typeof(ConnectedOpMode), CtxEnum.GetName(typeof(ConnectedOpMode), val), true);
            (retVal as ConnectedOpModeResponse).opMode = opMode;

            return retVal;
        }
        #endregion IPropertyMeta Members
    }
}
