/*
 * A response carrying one payload byte in data, which this constructor leaves unset, so its
 * creator must assign it.
 */
using protocol=Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
	/// Summary description for ByteResponse.
	/// </summary>
	internal class ByteResponse:Response
	{
				
		public byte data;

		public ByteResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}
}
