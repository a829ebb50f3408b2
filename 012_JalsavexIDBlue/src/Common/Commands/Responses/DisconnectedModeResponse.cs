/*
 * Reply type that holds a disconnected operating mode. The constructor leaves opMode at its
 * default, so the code that builds the reply must set it.
 */
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
    /// <summary>
    /// Returns the current disconnected mode.
    /// </summary>
    internal class DisconnectedModeResponse : Response
    {
        public DisconnectedOpMode opMode;

        public DisconnectedModeResponse(byte [] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command)
        {
        }
    }
}
