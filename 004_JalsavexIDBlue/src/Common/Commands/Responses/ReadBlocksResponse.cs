/*
 * Reply type for reading blocks that adds a tag id and an ArrayList of block data to the base
 * response. The constructor leaves both null for the parser to set.
 */
using Jalsavex.IDBlue.Common.Utils;
using System.Collections;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
    internal class ReadBlocksResponse : Response
    {
        public byte[] tagId;
        public ArrayList dataList;
        public ReadBlocksResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }
}
