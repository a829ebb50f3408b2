using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.EnforceTimestamp                     */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyTimestampEnforced : PropertyMeta
	{
		/// <summary>
		/// Boolean property with code 1; true is sent as 0xFF and any nonzero reply reads as true.
		/// </summary>
		public PropertyTimestampEnforced(): base()
		{
			valueType = typeof(System.Boolean);
			valueSet = null;
			highInt = 1;
			lowInt = 0;
			propertyCode = 1; // 0x01
			myProperty = Property.EnforceTimestamp;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			Response resp;

			resp = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			(resp as BoolResponse).data = (buffer[5] == 0 ? false : true);

			return resp;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			bool val = (bool)vals[1];
			byte realVal;

			if (val)
				realVal = (byte)0xff;
			else
				realVal = (byte)0x00;

			// Length 3 frame with the checksum slot, the same as the other boolean properties.
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  realVal, 0 };

			return request;
		}
	}
}
