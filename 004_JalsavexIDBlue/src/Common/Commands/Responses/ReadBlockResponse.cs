/*
 * Response subtype that pairs a tag ID with a single data block; both fields stay null until the
 * code building it assigns them.
 */
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
		/// <summary>
		/// Summary description for ReadBlockResponse.
		/// </summary>
		internal class ReadBlockResponse : Response
		{
			public byte[] tagId;
			public Block data;

			public ReadBlockResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command) {}
		}
}
