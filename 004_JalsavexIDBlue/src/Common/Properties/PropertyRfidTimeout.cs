/*
 * Describes the RfidTimeout property to the property layer as a byte-typed value with property
 * code 9, no list of allowed values, and a range of 0 to 255.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
    internal class PropertyRfidTimeout : PropertyBaseUInt8
    {
        public PropertyRfidTimeout()
        {
            valueType = typeof(byte);
            valueSet = null;
            highInt = (int)255;
            lowInt = (int)0;
            propertyCode = 9;
            myProperty = Property.RfidTimeout;
        }
    }
}
