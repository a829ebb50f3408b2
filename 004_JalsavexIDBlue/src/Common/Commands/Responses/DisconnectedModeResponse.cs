/*
 * Reply type that carries a disconnected operating mode in its public opMode field; the
 * constructor leaves that field at its default for the caller to fill.
 */
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
    internal class DisconnectedModeResponse : Response
	{
		public DisconnectedOpMode opMode;

        public DisconnectedModeResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
		{

		}
	}
}
