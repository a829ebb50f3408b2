/*
 * Describes the DeviceTimeout property as an unsigned byte with code 0x08 and a range of 0 to 255,
 * leaving request and reply handling to PropertyBaseUInt8.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
    internal class PropertyDeviceTimeout : PropertyBaseUInt8
    {
        public PropertyDeviceTimeout()
        {            
            valueType = typeof(byte);
            valueSet = null;

            highInt = 255;
            lowInt = 0;

            propertyCode = 0x08;

            myProperty = Property.DeviceTimeout;				
        }
    }
}
