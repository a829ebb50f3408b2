using System;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.DeviceTimeout                    	*/
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyDeviceTimeout : PropertyBaseUInt8
	{
		/// <summary>
		/// One-byte timeout handled by PropertyBaseUInt8, with property code 8 and a range of 0 to
		/// 255.
		/// </summary>
		public PropertyDeviceTimeout()
		{
			valueType = typeof(System.Byte);
			valueSet = null;
			highInt = 255;
			lowInt = 0;
			propertyCode = 8; 
			myProperty = Property.DeviceTimeout;
		}
	}
}
