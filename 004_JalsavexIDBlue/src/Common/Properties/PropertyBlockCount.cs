/*
 * Describes the block-count property (code 0x000e) as one byte from 0x00 to 0xff, read from a get
 * reply and encoded into a set request.
 */
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyBlockCount.
	/// </summary>
	internal class PropertyBlockCount : PropertyMeta
	{
		public PropertyBlockCount()
		{
			valueType    = typeof(byte);
			valueSet     = null;
			highInt      = (byte)0xff;
			lowInt       = (byte)0x00;
			propertyCode = 0x000e;
			myProperty   = Property.BlockCount;
		}

		internal override Response BuildGetResponse( byte[] buffer )
		{
			ByteResponse resp = new ByteResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			resp.data = buffer[5];
			return resp;
		}

		internal override byte[] BuildSetRequest( params object[] vals ) 
		{
			byte val;
			byte[] request;

			// byte.Parse throws for text that is not a whole number from 0 to 255.
			val = byte.Parse(vals[1].ToString());

			// Byte 2 gives a length of 3, two code bytes plus the value; the code goes high byte
			// first, so 0x000e becomes 0x00, 0x0E.
			request = new byte[7];
			request[0] = (byte)0x08;
			request[2] = 0x03;
			request[3] = (byte) ((propertyCode>>8) & 0xff);
			request[4] = (byte) (propertyCode & 0xff);
			request[5] = val;
			return request;
		}
	}
}
