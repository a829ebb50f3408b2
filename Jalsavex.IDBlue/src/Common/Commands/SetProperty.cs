/*
 * Writes a reader property. PropertyManager builds the whole frame from the property and all
 * values, this class only fills the checksum, and the reply's byte 5 decides success.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Properties;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands
{
    /// <summary>Set a property</summary>
    internal class SetProperty : BaseCommand
    {
        /// <summary>
        /// Each instance holds its own PropertyManager, which builds every request frame.
        /// </summary>
        private PropertyManager pm;

        /// <summary>Constructor</summary>
        public SetProperty()
        {
            pm = new PropertyManager();
        }

        /// <summary>Command Definition</summary>
        public override Definitions.CMD Command
        {
            get
            {
                return Definitions.CMD.SET_PROPERTY;
            }
        }

        public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer)
        {
            return SimpleReply(Command, buffer, 5);
        }

        public override byte[] GenerateRequest(params object[] vals)
        {
            Property property = (Property)vals[0];
            // The whole vals array goes to BuildRequest, with the property still at vals[0]. The
            // returned frame must end with a zero slot, since SetCheckSum XORs that slot in before
            // overwriting it.
            byte[] command = pm.BuildRequest(property, vals);
            SetCheckSum(ref command);
            return command;
        }
    }
}
