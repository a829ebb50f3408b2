/*
 * Maps the DisconnectedMode property between the DisconnectedOpMode enum and a single value byte.
 * Setting parses the caller's value and sends the enum's number, while getting reads the byte at
 * buffer[5] and stores the matching mode in a DisconnectedModeResponse.
 */
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.DisconnectedMode                     */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyDisconnectedMode : PropertyMeta
	{
		public PropertyDisconnectedMode(): base()
		{
			valueType = typeof(DisconnectedOpMode);
			highInt = 0;
			lowInt = 0;
			// Callers get the enum's member names as the allowed values, which is why highInt and
			// lowInt are left at zero.
			valueSet = CtxEnum.GetNames(typeof(DisconnectedOpMode));
			propertyCode = 4; // 0x04
			myProperty = Property.DisconnectedMode;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			DisconnectedOpMode opMode;

			opMode = (DisconnectedOpMode)CtxEnum.Parse(typeof(DisconnectedOpMode), vals[1].ToString(), true);
			// Property code 4 splits into bytes 0 and 4, so the frame is 8, 0, 3, 0, 4, then the
			// mode's number, then the trailing 0 slot.
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  (byte)opMode, 0 };

			return request;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response resp;
			byte		opMode;
			DisconnectedOpMode result;

			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			resp = new DisconnectedModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			opMode = (byte)buffer[5];
			// Number to name and back to enum, so the result is the DisconnectedOpMode whose value
			// matches the received byte.
			result = (DisconnectedOpMode)CtxEnum.Parse(typeof(DisconnectedOpMode), CtxEnum.GetName(typeof(DisconnectedOpMode), opMode), true);

			((DisconnectedModeResponse)resp).opMode = result;

			return resp;
		}
	}
}
