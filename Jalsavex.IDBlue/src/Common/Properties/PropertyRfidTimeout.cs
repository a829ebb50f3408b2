using System;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.RfidTimeout                          */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyRfidTimeout : PropertyBaseUInt8
	{
		/// <summary>
		/// One-byte RFID timeout with property code 9, handled by PropertyBaseUInt8.
		/// </summary>
		public PropertyRfidTimeout()
		{
			valueType = typeof(System.Byte);
			valueSet = null;
			highInt = 255;
			lowInt = 0;
			propertyCode = 9;
			myProperty = Property.RfidTimeout;
		}
	}
}
