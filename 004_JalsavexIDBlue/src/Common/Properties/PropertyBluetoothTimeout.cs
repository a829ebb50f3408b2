/*
 * Byte-valued property with code 0x0A and range 0–255, using the one-byte encoding from
 * PropertyBaseUInt8.
 */
namespace Jalsavex.IDBlue.Common.Properties
{
	internal class PropertyBluetoothTimeout : PropertyBaseUInt8
	{
		public PropertyBluetoothTimeout()
		{
			this.valueType = typeof(byte);
			this.valueSet = null;
			this.highInt = 0xFF;
			this.lowInt = 0;
			this.propertyCode = 0x0A;
			this.myProperty = Property.BluetoothTimeout;
		}		
	}
}
