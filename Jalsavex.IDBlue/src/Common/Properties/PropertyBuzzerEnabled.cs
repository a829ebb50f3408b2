using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.Buzzer                               */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyBuzzerEnabled : PropertyMeta
	{
		/// <summary>
		/// Boolean property; the 0 to 1 range matches the two states sent to the device.
		/// </summary>
		public PropertyBuzzerEnabled(): base()
		{
			valueType = typeof(System.Boolean);
			valueSet = null;
			highInt = 1;
			lowInt = 0;
			propertyCode = 7; // 0x07
			myProperty = Property.Buzzer;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			Response resp;

			// Any nonzero data byte reads as true, so both 0x01 and 0xFF report the buzzer as on.
			resp = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			(resp as BoolResponse).data = (buffer[5] == 0 ? false : true);

			return resp;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			// vals[1] must already be a boxed bool; a string such as "true" makes this cast throw.
			bool val = (bool)vals[1];
			byte realVal;

			if (val)
				realVal = (byte)0xff;
			else
				realVal = (byte)0x00;

			// True is sent as 0xFF and false as 0x00; the trailing 0 is the checksum slot.
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  realVal, 0 };

			return request;
		}
	}
}
