/*
 * Describes the reader property for the continuous scan timeout: a single byte allowed to range
 * over 0 to 255, with no fixed set of allowed values.
 */
using System;

namespace Jalsavex.IDBlue.Common.Properties
{
    class PropertyContinuousScanTimeout : PropertyBaseUInt8
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyContinuousScanTimeout()
            : base()
        {
            this.valueType = typeof(Byte);
            this.valueSet = null;
            this.highInt = 255;
            this.lowInt = 0;
            this.propertyCode = 0x0B;
            this.myProperty = Common.Property.ContinuousScanTimeout;
        }
    }
}
