using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue
{
	#region Default Handlers

	/// <summary>
	/// SearchComplete handles the event when a search call to the IDBlueDevice
	/// has completed.
	/// </summary>
	public delegate void SearchComplete();

	/// <summary>
	/// AsyncTagID is the delegate for handling asynchronous IDBlue calls.
	/// The AsyncEvents.TAG_ID event is sent when an ISO tag is read to
	/// to provide immediate feedback to the user.
	/// </summary>
	public delegate void AsyncTagID();

    /// <summary>
	/// AsyncTagEvent is the delegate for handling asynchronous IDBlue calls.
	/// The AsyncEvents.TAG_EVENT event is sent when an ISO tag is read to
	/// to provide unique event feedback to the user.
	/// </summary>
	public delegate void AsyncTagEvent();

	/// <summary>
	/// AsyncRead is the delegate for handling asynchronous IDBlue calls.
	/// The AsyncEvents.READ_BLOCK event is sent when a READ_BLOCK operation
	/// has completed.
	/// </summary>	
	public delegate void AsyncRead();

	/// <summary>
	/// AsyncWrote is the delegate for handling asynchronous IDBlue calls.
	/// The AsyncEvents.WRITE_BLOCK event is sent when a WRITE_BLOCK operation
	/// has completed.
	/// </summary>
	public delegate void AsyncWrote();

	/// <summary>
	/// OnButtonPressed is called when the driver receives a button press from the reader.
	/// </summary>
	public delegate void ButtonPressed();

	/// <summary>
	/// Raised when a reader connection becomes active.
	/// </summary>
	public delegate void DeviceActivated();

	/// <summary>
	/// Raised when a reader connection ends.
	/// </summary>
	public delegate void DeviceDeactivated();

	/// <summary>
	/// General notification for a reader tag event.
	/// </summary>
	public delegate void DeviceEvent();

	#endregion


	/// <summary>
	/// These correspond to the error codes of the unmanaged driver and the lower level
	/// classes.  The values should match exactly to prevent errors. Values should not be
	/// changed once scheme is shipped.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>
		/// Zero means success; nonzero values must stay equal to the unmanaged driver's codes.
		/// </summary>
		Success = 0, 
		MediaNotFound = 1,
		WriteFailed = 2,
		ReadFailed = 3,
		ConnectFailed = 4,
		CommandFailed = 5
	}

	/// <summary>
	/// This is a list of the RFID protocols that the IDBlue barcode reader can use
	/// when searching for an RFID tag.  I.e., this reader can read various RFID protocol
	/// formats.  Typically, set to ISO15693 for general use.
	/// </summary>
	public enum RFIDProtocol
	{
		/// <summary>
		/// The numeric values are sent to the reader as the protocol setting, so they must not be
		/// renumbered.
		/// </summary>
		ISO15693	= 0,
		TAGIT		= 1,
		INSIDE		= 2
	}

	/// <summary>
	/// This is a list of which interrupts the library handles when the system
	/// is executing.  One or more of these events can be set.
	/// </summary>
	public enum AsyncEvents
	{
		/// <summary>
		/// TAG_ID through READ_BLOCKS pair with the Async delegates above and the IAsyncEvents
		/// raise methods.
		/// </summary>
		NONE		= 0, 
		TAG_ID		= 1, 
		READ_BLOCK	= 2,
		WRITE_BLOCK	= 3,
		BUTTON_PRESS = 4,
		READ_BLOCKS	= 5,
	}

	public enum BeepType
	{
		Low			= 0,
		High		= 1,
		High2Low	= 2,
		Low2High	= 3,
		LongLow		= 4,
		LongHigh	= 5,
	}

	/// <summary>
	/// This is the list of configurable properties for the reader.  These may be set and
	/// read via the Configuration class.
	/// </summary>
	internal enum Property 
	{
		/// <summary>
		/// Numeric values identify properties to the reader, so order and numbering must stay
		/// fixed.
		/// </summary>
		ContinuousScanEnable	= 0,
		EnforceTimestamp		= 1,
		DuplicateElimination	= 2,
		TimeStamp				= 3,
		DisconnectedMode		= 4,	//< sets the disconnected OP mode for sl300 model
		ConnectedMode			= 5,	//< sets the connected OP mode for sl300 and sl600 models
		RfidProtocol			= 6,	//< sets the protocol for rfid tag readers
		Buzzer					= 7,	
		DeviceTimeout			= 8,	//< the connection timeout period
		RfidTimeout				= 9,	//< the RF search time period
		BluetoothTimeout		= 10,
		ContinuousScanTimeout	= 11,	//< The continuous RF scan time (before returning error)
		BlockIndex				= 12,
		BlockData				= 13,
		BlockCount				= 14
	}

	/// <summary>
	/// This is the list of operating modes to use when the sl300 bridge unit is in
	/// disconnected operation.  The sl300 must operate in async mode for the desired
	/// results and the cable must not be attached to the bridge during these operations.
	/// </summary>
	public enum DisconnectedOpMode
	{
		/// <summary>
		/// Used only while the sl300 bridge is unplugged and in async mode.
		/// </summary>
		TAG_VERIFY = 0,	//< In this mode, driver verifies that the scanned tag is 
						//  in memory, will send back feedback on good or bad
						//  reads and verifications.
		TAG_STORE  = 1, //< In this mode, the driver will store each scanned tag
						//  until the limit of memory is reached.  The driver
						//  will not send any feedback on tag events.  This mode
						//  is typically used for storing a working set of tags.
		JALSAVEXWEB = 2
	}

    /// <summary>
    /// This is the list of operating models to use when the Decoder module is
    /// in connected operation via Bluetooth interface.
    /// </summary>
    public enum ConnectedOpMode
	{
		/// <summary>
		/// The numbering has gaps at 0 and 2; values are matched by number, so the gaps must be
		/// kept.
		/// </summary>
		REACTIVE = 1,		//< In this mode, the app is notified of tag events
		TAGID = 3,			//< In this mode, the driver will scan for RFID tags in the
							//  sl600's rfid field and return the tag id.
		READ_BLOCK = 4,		//< In this mode, the driver will scan for RFID tags in the
							//  sl600's rfid field and return the contents of the memory from
							//  index to index+blocks.
		WRITE_BLOCK = 5,	//< In this mode, the driver will scan for RFID tags in the
							//  sl600's rfid field and write the blockdata to the memory
							//  index over the number of blocks in blockcount.
		READ_BLOCKS = 6
	}

	/// <summary>
	/// When an async event is pending, this identifies the event that is occurring.
	/// </summary>
	internal enum AsyncEventType
	{
		/// <summary>
		/// Select stands for a tag id being read, matching AsyncEvents.TAG_ID.
		/// </summary>
		None		= 0,
		Button		= 1,
		Select		= 2,
		Read		= 3,
		Wrote		= 4,
		ReadBlocks	= 5,
	}

	/// <summary>
	/// This identifies the status code returned by the driver during executing
	/// commands.
	/// </summary>
	internal enum CommandStatus
	{
		/// <summary>
		/// Ordinal values start at 0 and follow declaration order, so new entries go only at the
		/// end.
		/// </summary>
		Ok,
		Timeout,
		Error,
		Failed,
		NoData,
		ButtonPress,
		Bootloader
	}

	/// <summary>
	/// List of supported connection methods.  Typically, this will be Bluetooth,
	/// but this also supports sl300 bridge module and provides access to lower
	/// level COM port interface if wanted.
	/// </summary>
	public enum IDBlueConnectionMethod
	{
		Baracoda,
		/// <summary>
		/// Kept for compatibility with existing callers; removing it would renumber Bluetooth,
		/// Serial and Franson.
		/// </summary>
		[Obsolete("This value is obsolete; please use IDBlueConnectionMethod.Serial instead", false)]
		SerialIO,
		Bluetooth,
		Serial,
		Franson
	}
}
