/*
 * Stores the current session settings as the reader's defaults, using the payload-free frame from
 * SimpleCommand. The reply counts as Ok only when its byte 3 is 1.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Save the current property settings as the default ones</summary>
    internal class SaveDefaults : BaseCommand
	{
        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.SAVE_SESSION_AS_DEFAULT;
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
