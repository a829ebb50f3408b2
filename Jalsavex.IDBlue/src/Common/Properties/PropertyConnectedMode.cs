/*
 * Maps the ConnectedMode property between the ConnectedOpMode enum and the one value byte of a
 * property frame. BuildSetRequest turns the caller's value into a frame to send, and
 * BuildGetResponse turns a received frame into a ConnectedOpModeResponse.
 */
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.ConnectedMode                            */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyConnectedMode : PropertyMeta
	{
		public PropertyConnectedMode(): base()
		{
			valueType = typeof(ConnectedOpMode);
			highInt = 0;
			lowInt = 0;
			// The valid values are the enum's names, so the numeric bounds above stay zero.
			valueSet = CtxEnum.GetNames(typeof(ConnectedOpMode));
			propertyCode = 5; // 0x05
			myProperty = Property.ConnectedMode;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			ConnectedOpMode opMode;

			// vals[1] is parsed from its text form with case ignored, so either a ConnectedOpMode
			// value or its name in any case works.
			opMode = (ConnectedOpMode)CtxEnum.Parse(typeof(ConnectedOpMode), vals[1].ToString(), true);
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  (byte)opMode, 0 };

			return request;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response			resp;
			byte				opMode;
			ConnectedOpMode		result;
	
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			resp = new ConnectedOpModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			opMode = (byte)buffer[5];
			// Converts buffer[5] to a member name and parses that name back, which gives the mode
			// whose numeric value equals that byte.
			result = (ConnectedOpMode)CtxEnum.Parse(typeof(ConnectedOpMode), CtxEnum.GetName(typeof(ConnectedOpMode), opMode), true);

			((ConnectedOpModeResponse)resp).opMode = result;

			return resp;
		}
	}
}
