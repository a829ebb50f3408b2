/*
 * Describes the byte-valued block index property with code 0x0C and range 0–255. Set frames use
 * the one-byte layout SET_PROPERTY, 0, 3, the code bytes, the value and a trailing zero. Replies
 * are decoded into a ByteResponse from byte 5 rather than an IntegerResponse.
 */
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyBlockIndex.
	/// </summary>
	internal class PropertyBlockIndex : PropertyMeta
	{
		public PropertyBlockIndex()
		{
			this.valueType = typeof(byte);
			this.valueSet = null;
			this.highInt = 0xFF;
			this.lowInt = 0;
			this.propertyCode = 0x0C;
			this.myProperty = Property.BlockIndex;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response r = new ByteResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			((ByteResponse)r).data = (byte)buffer[5];
			return r;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte data = byte.Parse(vals[1].ToString());
			return new byte[] { (byte)Definitions.CMD.SET_PROPERTY, 0, 3, (byte)(this.PropertyCode >> 8 & 0xFF), (byte)(this.PropertyCode & 0xFF), (byte)data, 0 };
		}
	}
}
