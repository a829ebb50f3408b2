/*
 * Wraps the replies to driver commands: each type passes its buffer, status and command straight
 * to the Response base constructor and adds public fields for the decoded payload. None of these
 * constructors parse the buffer, so the fields stay at their defaults (zero or null) until other
 * code fills them; only TagInformationResponse starts with a non-null object.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;


namespace Jalsavex.IDBlue.Lowlevel
{
	internal class TagInformationResponse : Response
	{
		public TagInformation tInfo;

		public TagInformationResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
			// The tag information starts as an empty object, so tInfo is not null right after
			// construction even though nothing from the buffer has been put into it.
			tInfo = new TagInformation();
		}
	}

	internal class SniffResponse : Response
	{
		public int min;
		public int max;

		public SniffResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	}
	
	internal class PageScanResponse : Response
	{
		public int interval;
		public int window;

		public PageScanResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	}

	internal class InquiryScanResponse : Response
	{
		public int interval;
		public int window;

		public InquiryScanResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	}

	internal class StringResponse : Response
	{
		public string str;

		public StringResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	} 

	internal class EntryResponse : Response
	{
		/// <summary>
		/// Stays null until a list of tags is assigned, so a reader must check for null before
		/// indexing it.
		/// </summary>
		public Tag[] entryList = null;

		public EntryResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	}

	internal class StatusResponse : Response
	{
		// status of the IDBlue.
		public IDBlueStatus idStatus = null;

		public StatusResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	}

	internal class ConfigurationResponse : Response
	{
		public Configuration conf;

		public ConfigurationResponse(byte [] buffer, CommandStatus status, Definitions.CMD command)
			:base(buffer, status, command)
		{
		}
	}

}
