/*
 * Copies the reader's stored default settings into the current session. The request is the bare
 * four-byte frame from SimpleCommand, and a reply byte 3 equal to 1 marks success.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
	/// <summary>Load the default setting as the session's settings</summary>
	internal class RestoreDefaults : BaseCommand
	{
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.LOAD_DEFAULT_AS_SESSION;
            }
        }

        public override byte[] GenerateRequest(params object[] vals)
		{
			// Any vals are ignored.
			return SimpleCommand(Command);
		}

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
		{
            return SimpleReply(Command, buffer, 3);
		}
    }
}
