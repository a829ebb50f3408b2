using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.ContinuousScanEnable                       */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyContinuousScanEnabled : PropertyMeta
	{
		/// <summary>
		/// Boolean property with code 0; set to true it is sent as 0xFF, and any nonzero reply
		/// reads as true.
		/// </summary>
		public PropertyContinuousScanEnabled(): base()
		{
			valueType = typeof(System.Boolean);
			valueSet = null;
			highInt = 1;
			lowInt = 0;
			propertyCode = 0; // 0x00
			myProperty = Property.ContinuousScanEnable;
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
			// vals[1] must be a boxed bool, otherwise the cast throws.
			bool val = (bool)vals[1];
			byte realVal;

			if (val)
				realVal = (byte)0xff;
			else
				realVal = (byte)0x00;

			// Same layout as the other boolean properties: length 3, code, value, and the
			// checksum slot.
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  realVal, 0 };

			return request;
		}
	}
}
