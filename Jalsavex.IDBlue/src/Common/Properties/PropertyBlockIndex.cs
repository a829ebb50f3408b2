using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for Property.BlockIndex     */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyBlockIndex : PropertyMeta
	{
		/// <summary>
		/// The value travels as one byte, so the full 0 to 255 range is accepted; codes are sent
		/// big-endian as two bytes.
		/// </summary>
		public PropertyBlockIndex(): base()
		{
			valueType = typeof(System.Byte);
			valueSet = null;
			highInt = 255;
			lowInt = 0;
			propertyCode = 12;	//0x0c is BlockIndex
			myProperty = Property.BlockIndex;
		}

		internal override Jalsavex.IDBlue.Common.Commands.Responses.Response BuildGetResponse(byte[] buffer)
		{
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			Response resp;

			// The reply carries the block index in the first data byte, buffer[5]; the status is
			// taken as Ok here.
			resp = new ByteResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			(resp as ByteResponse).data = buffer[5];

			return resp;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			byte val;

			// vals[0] is not read; the value is always at vals[1], and byte.Parse throws for text
			// outside 0 to 255.
			val = byte.Parse(vals[1].ToString());
			
			// Layout is 8, 0, data length 3, two property code bytes, value, trailing 0; for index
			// 7 this gives 8,0,3,0,12,7,0.
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  val, 0 };

			return request;
		}
	}
}
