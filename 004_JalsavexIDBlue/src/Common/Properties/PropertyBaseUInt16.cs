/*
 * Encodes and decodes a two-byte unsigned property value, high byte first. The set frame is
 * SET_PROPERTY, 0, length 4, the two code bytes, the two value bytes and a trailing zero. Replies
 * carry the value at bytes 5–6, so 0x01, 0x2C reads as 300.
 */
using System;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	internal class PropertyBaseUInt16 : PropertyMeta
	{
		internal override byte[] BuildSetRequest(params object[] vals)
		{
			// Convert.ToUInt16 throws OverflowException for values outside 0–65535.
			ushort security = Convert.ToUInt16(vals[1]);
			return new byte[] { (byte)Definitions.CMD.SET_PROPERTY, 0, 4, (byte)(this.PropertyCode >> 8 & 0xFF), (byte)(this.PropertyCode & 0xFF), (byte)(security >> 8 & 0xFF),(byte)(security & 0xFF), 0 };
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response r = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			int ibyte1 = (int)buffer[5];
			int ibyte2 = (int)buffer[6];
			ushort actualnumber = (ushort)((ibyte1<<8) | ibyte2);
			((IntegerResponse)r).number = actualnumber;

			return r;
		}
	}
}
