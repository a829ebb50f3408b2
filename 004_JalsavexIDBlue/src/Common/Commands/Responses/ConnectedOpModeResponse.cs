/*
 * Response subtype carrying a connected operating mode, which stays REACTIVE until the code
 * building it assigns opMode.
 */
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
	/// Summary description for ConnectedOpModeResponse.
	/// </summary>
	internal class ConnectedOpModeResponse : Response
	{
		public ConnectedOpMode opMode = ConnectedOpMode.REACTIVE;
		
		public ConnectedOpModeResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command) {}
	}
}
