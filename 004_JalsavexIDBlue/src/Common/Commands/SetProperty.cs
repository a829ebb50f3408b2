using Jalsavex.IDBlue.Common;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Protocols;
using Jalsavex.IDBlue.Error;
using Jalsavex.IDBlue.Lowlevel;
using protocol=Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Properties;

namespace Jalsavex.IDBlue.Common.Commands
{
	/// <summary>
	/// Summary description for SetProperty.
	/// </summary>
	internal class SetProperty:BaseCommand
	{

		PropertyManager pm;

		public SetProperty()
		{
			pm = new PropertyManager();
		}

		/// <summary>
		/// The command we are bound to manipulate
		/// </summary>
		override public Definitions.CMD Command{ get {return Definitions.CMD.SET_PROPERTY;} }


		/// <summary>
		/// Process the command response
		/// </summary>
		/// <param name="protocol">The underlying protocol</param>
		/// <param name="buffer">The byte buffer</param>
		/// <returns></returns>
		public override Common.Commands.Responses.Response ProcessResponse(protocol.IRfidProtocol protocol, byte[] buffer)
		{
			// A simple reply whose checked length argument is 5.
			return SimpleReply(Command, buffer, 5); 
		}


		public override byte[] GenerateRequest(params object[] vals)
		{	
			Property p = (Property)(vals[0]);			
			
			// The property's builder takes the whole argument array, in which vals[0] is the
			// Property and the value or values follow.
			byte[] command = pm.BuildRequest(p,vals);

			// The checksum is computed here because the property builders leave the last byte
			// zero.
			SetCheckSum(ref command);
			return command;
		}
		
	}
}
