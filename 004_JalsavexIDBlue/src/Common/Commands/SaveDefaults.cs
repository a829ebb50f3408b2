/*
 * Command without arguments that saves the session settings as defaults: the request is {0x10, 0,
 * 0, 0x10}, and the reply status is read from byte 3.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands 
{
	internal class SaveDefaults : BaseCommand
	{
		public override Definitions.CMD Command { get { return Definitions.CMD.SAVE_SESSION_AS_DEFAULT; } }

		public override byte[] GenerateRequest(params object[] vals) 
		{
			return SimpleCommand(this.Command);
		}

		public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer) 
		{
			return SimpleReply(this.Command, buffer, 3);
		}

	}
}
