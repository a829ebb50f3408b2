using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Response to a single tag information request
	/// </summary>
	internal class TagInformationResponse : Response
	{
		/// <summary>
		/// A fresh empty TagInformation is always created, so tInfo is never null after
		/// construction even before it is filled.
		/// </summary>
		public TagInformation tInfo;

		public TagInformationResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
			tInfo = new TagInformation();
		}
	}

	/// <summary>
	/// Sniff read optimization response handler
	/// </summary>
	internal class SniffResponse : Response
	{
		/// <summary>
		/// The response base only stores buffer, status and command; these fields stay zero until
		/// something else fills them.
		/// </summary>
		public int min;
		public int max;

		public SniffResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}

	/// <summary>
	/// Page scan response handler
	/// </summary>
	internal class PageScanResponse : Response
	{
		public int interval;
		public int window;

		public PageScanResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}

	/// <summary>
	/// Inquiry response handler
	/// </summary>
	internal class InquiryScanResponse : Response
	{
		public int interval;
		public int window;

		public InquiryScanResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}

	/// <summary>
	/// String response handler
	/// </summary>
	internal class StringResponse : Response
	{
		public string str;

		public StringResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}

	/// <summary>
	/// Tag entries response handler
	/// </summary>
	internal class EntryResponse : Response
	{
		/// <summary>
		/// This stays null until the entries are filled in, so callers must handle a null list.
		/// </summary>
		public Tag[] entryList = null;

		public EntryResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}

	/// <summary>
	/// IDBlue status response handler
	/// </summary>
	internal class StatusResponse : Response
	{
		/// <summary>
		/// This is null until it is filled; no status is parsed in the constructor.
		/// </summary>
		public IDBlueStatus idStatus = null;

		public StatusResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}

	internal class ConfigurationResponse : Response
	{
		public Configuration conf;
		public ConfigurationResponse(byte[] buffer, CommandStatus status,
			Definitions.CMD command) : base(buffer, status, command)
		{
		}
	}
}
