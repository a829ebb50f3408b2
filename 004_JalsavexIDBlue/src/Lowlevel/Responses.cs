/*
 * Defines response types that each add public payload fields to the base Response, which is built
 * from a reply buffer, a status and a command. Only TagInformationResponse creates its payload in
 * its constructor. The other types leave their fields at their defaults: null for references and
 * zero for ints.
 */
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Lowlevel
{
    internal class TagInformationResponse : Response
    {
        public TagInformation tInfo;
        public TagInformationResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
            // Creating the TagInformation here means tInfo is not null right after construction,
            // so fields can be set on it directly.
            tInfo = new TagInformation();
        }
    }

    internal class SniffResponse : Response
    {
        public int min;
        public int max;
        public SniffResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class PageScanResponse : Response
    {
        public int interval;
        public int window;
        public PageScanResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class InquiryScanResponse : Response
    {
        public int interval;
        public int window;
        public InquiryScanResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class StringResponse : Response
    {
        public string str;
        public StringResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class EntryResponse : Response
    {
        /// <summary>
        /// entryList starts as null, not as an empty array, so code reading it must expect null
        /// when no list has been assigned.
        /// </summary>
        public Tag[] entryList;
        public EntryResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }

    }

    internal class StatusResponse : Response
    {
        public IDBlueStatus idStatus;
        public StatusResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class ConfigurationResponse : Response
    {
        public Configuration conf;
        public ConfigurationResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
            
        }

    }
}
