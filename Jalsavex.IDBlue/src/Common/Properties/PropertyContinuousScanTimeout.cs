using System;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.ContinuousScanTimeout                */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyContinuousScanTimeout : PropertyBaseUInt8
	{
		/// <summary>
		/// Uses the shared one-byte handling from PropertyBaseUInt8, with a range of 0 to 255 and
		/// property code 11.
		/// </summary>
		public PropertyContinuousScanTimeout()
		{
			valueType = typeof(System.Byte);
			valueSet = null;
			highInt = 255;
			lowInt = 0;
			propertyCode = 11; // 0x0b
			myProperty = Property.ContinuousScanTimeout;
		}
	}
}
