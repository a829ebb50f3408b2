using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.DuplicateElimination                 */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
#pragma warning disable 3014
	internal class PropertyDuplicateEliminationTime : PropertyMeta
	{
		public PropertyDuplicateEliminationTime() : base()
		{
			// The 16-bit value is limited to 0 to 0x2000, which is 8192.
			valueType = typeof(System.UInt16);
			valueSet = null;
			highInt = 0x2000;
			lowInt = 0;
			propertyCode = 2;	// 0x02
			myProperty = Property.DuplicateElimination;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			Response resp;
			ushort hi;
			ushort lo;
			ushort value;

			resp = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			hi = (ushort)buffer[5];
			lo = (ushort)buffer[6];
			// The value is big-endian: bytes 0x01,0x2C give 300.
			value = (ushort)((hi<<8)|lo);
			(resp as IntegerResponse).number = value;

			return resp;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			// Convert.ToUInt16 accepts numbers or numeric strings and throws when the value is
			// outside 0 to 65535.
			UInt16 val = System.Convert.ToUInt16(vals[1]);

			// Data length 4 covers two code bytes and two value bytes, high byte first; 300 is
			// sent as 0x01,0x2C.
			request = new byte[] { 8, 0, 4, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  (byte)((val >> 8)&0xFF), (byte)(val & 0xFF), 0 };

			return request;
		}
	}
}
