using System;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.BluetoothTimeout                     */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyBluetoothTimeout : PropertyBaseUInt8
	{
		/// <summary>
		/// Request and reply handling come from PropertyBaseUInt8; this class only sets the
		/// one-byte range and property code 10.
		/// </summary>
		public PropertyBluetoothTimeout()
		{
			valueType = typeof(System.Byte);
			valueSet = null;
			highInt = 255;
			lowInt = 0;
			propertyCode = 10; // 0x0a
			myProperty = Property.BluetoothTimeout;
		}
	}
}
