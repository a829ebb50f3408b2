/*
 * Response subtype carrying an RFID protocol, which PropertyRfidProtocol fills from the code byte
 * in the reply.
 */
using Jalsavex.IDBlue.Common.Commands;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
	/// Summary description for ProtocolResponse.
	/// </summary>
	internal class ProtocolResponse : Response
	{
		public RFIDProtocol protocol;

		public ProtocolResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command) {}
		
	}
}
