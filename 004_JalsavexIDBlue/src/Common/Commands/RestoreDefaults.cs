/*
 * Sends a bare LOAD_DEFAULT_AS_SESSION command with no payload, built by SimpleCommand, and reads
 * the answer as a plain acknowledgement through SimpleReply.
 */
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Commands
{
	/// <summary>
	/// Restores IDBlue defaults
	/// </summary>
    internal class RestoreDefaults : BaseCommand
	{
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.LOAD_DEFAULT_AS_SESSION;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            return SimpleCommand(Command);
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // Passes 3 to SimpleReply, the same value Beep uses for its acknowledgement.
            return SimpleReply(Command, buffer, 3);
        }
    }

}
