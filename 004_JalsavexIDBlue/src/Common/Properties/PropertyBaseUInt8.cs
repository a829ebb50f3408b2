/*
 * Encodes and decodes a one-byte property value. The set frame is SET_PROPERTY, 0, length 3, the
 * two code bytes, the value and a trailing zero. The reply value at byte 5 is stored as an int in
 * IntegerResponse.number.
 */
using System;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyBaseUInt8.
	/// </summary>
	internal class PropertyBaseUInt8 : PropertyMeta
	{
		public PropertyBaseUInt8()
		{

		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			// The text of vals[1] must parse to 0–255, or byte.Parse throws.
			byte number = byte.Parse(vals[1].ToString());
			return new byte[] { (byte)Definitions.CMD.SET_PROPERTY, 0, 3, (byte)(this.PropertyCode >> 8 & 0xFF), (byte)(this.PropertyCode & 0xFF), (byte)number, 0 };
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response r = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			int value = (int)buffer[5];
			((IntegerResponse)r).number = Convert.ToInt32(value);
			return r;
		}
	}
}
