/*
 * Sends the LOAD_DEFAULT_AS_SESSION request, which has no fields, and turns the reply into a
 * status response.
 */
using System.Windows.Forms;

using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Lowlevel;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>
    /// Class loads the default configuration of the unit as its
    /// current session configuration.
    /// </summary>
    class RestoreDefaults : BaseCommand
    {
        public override Definitions.CMD Command
        {
            get { return Definitions.CMD.LOAD_DEFAULT_AS_SESSION; }
        }

        public override byte[] GenerateRequest(params object [] vals)
        {
            // The request is three bytes: 0x11, the checksum and a zero length, so the checksum
            // works out to 0x11.
            return SimpleCommand(Command);
        }

        public override Common.Commands.Responses.Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            // The length is read at byte 2 and the status at byte 3. A length above 1 makes the
            // bytes after the status a text message.
            return SimpleReply(Command, buffer, 3);
        }
    }
}
