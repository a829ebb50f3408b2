using System.Collections;

using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
    /// <summary>
    /// Returns the data from a ReadBlocks command.
    /// </summary>
    internal class ReadBlocksResponse : Response
    {
        // Read Blocks Response Class

        public byte[] tagId;
        /// <summary>
        /// Holds one entry per block that was read, when the caller fills it.
        /// </summary>
        public ArrayList dataList;

        public ReadBlocksResponse(byte [] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command)
        {
        }
    }
}
