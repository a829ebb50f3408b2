using System;

using Jalsavex.IDBlue;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyRfidTimeout.
	/// </summary>
	class PropertyRfidTimeout : PropertyBaseUInt8
	{
        /// <summary>
        /// Constructor sets up the valid ranges for the
        /// property and default values.
        /// </summary>
		public PropertyRfidTimeout() : base()
		{
			// Shares the 0 to 255 byte range with the other single byte properties and differs
			// only in its property code.
			valueType		= typeof(Byte);
			valueSet		= null;			// Not used
			highInt			= 0xFF;			// Highest possible value
			lowInt			= 0;			// Lowest possible value
			propertyCode	= 0x0009;		// The IDBlue property code for the property
			myProperty		= Property.RfidTimeout;	// Set the enum value for this property
		}
	}
}
