/*
 * Describes the disconnected-mode property (code 4) and converts between DisconnectedOpMode values
 * and raw frames. The constructor records its enum type and allowed names, BuildSetRequest packs
 * one mode byte into a seven-byte set request, and BuildGetResponse reads the mode byte at offset
 * 5 of a reply into a DisconnectedModeResponse.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Utils;

// disable 1591 warning for missing xml comments
#pragma warning disable 1591

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyDisconnectedMode.
	/// </summary>
	internal class PropertyDisconnectedMode : PropertyMeta
	{
		public PropertyDisconnectedMode()
		{
			valueType = typeof(DisconnectedOpMode);
			highInt = 0;
			lowInt = 0;
			valueSet = CtxEnum.GetNames(typeof(DisconnectedOpMode));
			propertyCode = 4;
			myProperty = Property.DisconnectedMode;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			// Only vals[1] is read; it is turned into text and parsed by name, so it must hold a
			// DisconnectedOpMode name or a value whose ToString gives one.
			DisconnectedOpMode val = (DisconnectedOpMode)CtxEnum.Parse(
				typeof(DisconnectedOpMode), vals[1].ToString(), true);

			// build the request
			byte[] myRequest = 
				{
					(byte)(8),
					(byte)(0),
					(byte)(3),
					(byte)((propertyCode >> 8) & 0xFF),
					(byte)(propertyCode & 0xFF),
					(byte)(val),
					(byte)(0)
				};

			return myRequest;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response response;
			response = new DisconnectedModeResponse(buffer, CommandStatus.Ok,
				Definitions.CMD.GET_PROPERTY);
			// Offset 5 matches where BuildSetRequest places the mode byte, right after the two
			// property-code bytes.
			byte opModeVal = (byte)(buffer[5]);
			DisconnectedOpMode opMode = (DisconnectedOpMode)CtxEnum.Parse(typeof(DisconnectedOpMode),
				CtxEnum.GetName(typeof(DisconnectedOpMode), opModeVal), true);
			(response as DisconnectedModeResponse).opMode = opMode;

			return response;
		}

	}
}
