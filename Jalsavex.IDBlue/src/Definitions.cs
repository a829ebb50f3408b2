/*
 * Collects the numeric command codes, mode ids, protocol ids and bootloader reply bytes used on
 * the serial link. It also holds four static lookups that translate the public ConnectedOpMode and
 * DisconnectedOpMode enums to and from the integer ids the device uses. The lookups are lenient:
 * an unmapped enum value or id falls back to a default instead of failing, so a round trip does
 * not always return the starting value.
 */
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Description of Definitions class. Encapsulates all 'defines' and constants.
	/// 
	/// </summary>
	
	/// <remarks>
	///<para>Notes on the Definitions class: 
	/// most of what is in this class is highly 'internal' and so internal scoping could be
	/// quite good.  Some however is for external (public) use and more descriptive 
	/// lables are used. Also note that this class violates prefix hungarian notation for the 
	/// enum naming conventions due to the translation from packaging space to code space.
	/// </para>
	/// </remarks>
	internal class Definitions
	{
		/// <summary>
		/// Four bytes: the ASYNC command code, two zero bytes, then ASYNC again.
		/// </summary>
		public static readonly byte[] AsyncResponseBuffer = {(byte)Definitions.CMD.ASYNC,0,0, (byte)Definitions.CMD.ASYNC};

		
		/// <summary>
		/// Same value as BL_BOOT_NOTIFY below.
		/// </summary>
		public const byte BOOTLOADER_MODE = 60;
		public enum BootLoadMode
		{
			/// <summary>
			/// Later members count up from 0, so Init is 1, Running 2 and Stopped 3.
			/// </summary>
			State = 0x00,
			Init,
			Running,
			Stopped
		}

		/// <summary>
		/// Secondary command line
		/// </summary>
		internal enum CMD
		{
			NO_OP                           = 0x00,

			//  Main Mode Commands
			TAG_ID                          = 0x01,
			SELECT                          = 0x02,

			// Session Commands
			SAVE_SESSION_AS_DEFAULT         = 0x10,
			LOAD_DEFAULT_AS_SESSION         = 0x11,

			// Tag Commands
			READ_BLOCK                      = 0x12,
			READ_BLOCKS                     = 0x13,
			WRITE_BLOCK                     = 0x15,
			WRITE_BLOCKS                    = 0x16,
			GET_TAG_INFO                    = 0x18,
			LOCK_BLOCK                      = 0x19,
			
			// protocol settings
			SET_RF_PROTOCOL					= 0x20,
			GET_RF_PROTOCOL					= 0x21,

			// IDBlue Settings
			GET_STATUS                      = 0x23,
			SET_MODE                        = 0x24,
			GET_MODE                        = 0x25,
			SET_DEFAULT_CONFIG              = 0x26,
			GET_DEFAULT_CONFIG              = 0x27,
			// Bootload Command
			START_BOOTLOAD                  = 0x30,

			// TAG STORE COMMANDS
			TAG_STORE_SYNCH					= 0x31,
			/// <summary>
			/// TAG_STORE_CLEAR and SET_SCANNING both equal 0x32, and BUTTON and SET_CONNECTED_MODE
			/// both equal 0xFF. A received byte alone therefore does not tell these pairs apart,
			/// and converting such a value back to a name can yield either member.
			/// </summary>
			TAG_STORE_CLEAR                 = 0x32,


			//BT SETTINGS COMMANDS
			GET_BT_PIN                      = 0x41,
			SET_BT_PIN                      = 0x40,

			SET_BT_NAME                     = 0x42,
			GET_BT_NAME						= 0x43,

			SET_BT_SNIFF					= 0x44,
			GET_BT_SNIFF					= 0x45,

			SET_BT_PAGE_SCAN				= 0x46,
			GET_BT_PAGE_SCAN				= 0x47,

			SET_BT_INQUIRY_SCAN				= 0x48,
			GET_BT_INQUIRY_SCAN				= 0x49,

			REQ_START                       = 0x80,
			REQ_DONE                        = 0x88,
			NACK                            = 0x1F,
			BUTTON                          = 0xFF,
			ASYNC                           = 0x70,

			SET_DISCONNECTED_MODE			= 0x2A,
			GET_DISCONNECTED_MODE			= 0x2B,

			SET_SESSION_CONFIG				= 0x2E,
			GET_SESSION_CONFIG				= 0x2F,

			SET_TIME						= 0x28,
			GET_TIME						= 0x29,

			GET_ENTRY_COUNT					= 0x60,
			GET_ENTRY						= 0x61,
			CLEAR_ENTRIES					= 0x62,

			POWER_DOWN						= 0x91,
			RESET_STATE						= 0xA0,
			TURN_OFF_BT						= 0x92,

			SET_BUZZER						= 0x2C,
			GET_BUZZER						= 0x2D,

			/// <summary>
			/// SET_PROPERTY is the first byte of the frames the property classes build, and
			/// GET_PROPERTY labels the responses they create.
			/// </summary>
			SET_PROPERTY					= 0x08,
			GET_PROPERTY					= 0x09,

			SET_CONNECTED_MODE				= 0xFF,
			
			SET_SCANNING                    = 0x32,

			TEST_OPERATION                  = 0x99,
			BEEP                            = 0x03
		}

		public const int MODE_NORMAL	  = 0x00;
		public const int MODE_REACTIVE    = 0x01;
		public const int MODE_TAG_ID      = 0x03;
		public const int MODE_READ_BLOCK  = 0x04;
		public const int MODE_WRITE_BLOCK = 0X05;
		/// <summary>
		/// No connected-mode lookup maps MODE_BATCH in either direction, and the id-to-enum lookup
		/// turns it into REACTIVE.
		/// </summary>
		public const int MODE_BATCH       = 0x08;
		
		public const int DIS_MODE_TAG_VERIFY     = 0x00;
		public const int DIS_MODE_TAG_STORE      = 0x01;
		public const int DIS_MODE_JALSAVEXWEB    = 0x02;

		/// <summary>
		/// The protocol ids are not in numeric order: ISO14443A is 3 and INSIDE is 5.
		/// </summary>
		public const int PROTOCOL_ISO15693     = 1;
		public const int PROTOCOL_TAGIT        = 2;
		public const int PROTOCOL_INSIDE        = 5;
		public const int PROTOCOL_ISO14443A    = 3;

		public const byte BL_OK				 = 33;
		public const byte BL_BOOT_NOTIFY       = 60;
		public const byte BL_BOOT_ACK          = 62;
		public const byte BL_CHECKSUM_FAILED   = 64;
		public const byte BL_VERIFY_FAILED     = 36;

		/// <summary>
		/// Private constructor to prevent instantiation of this utility class.
		/// </summary>
		private Definitions() {}

		public static int LookupConnectedOpMode(ConnectedOpMode connectedMode)
		{
			switch (connectedMode)
			{
				case ConnectedOpMode.REACTIVE: return Definitions.MODE_REACTIVE;
				case ConnectedOpMode.TAGID: return Definitions.MODE_TAG_ID;
				case ConnectedOpMode.READ_BLOCK: return Definitions.MODE_READ_BLOCK;
				case ConnectedOpMode.WRITE_BLOCK: return Definitions.MODE_WRITE_BLOCK;
				// Any enum value without a case above goes out as MODE_NORMAL (0).
				default : return Definitions.MODE_NORMAL;
			}
		}

		public static ConnectedOpMode LookupConnectedOpMode(int connectedModeId)
		{
			switch (connectedModeId)
			{
				case Definitions.MODE_REACTIVE: return ConnectedOpMode.REACTIVE;
				case Definitions.MODE_TAG_ID: return ConnectedOpMode.TAGID;
				case Definitions.MODE_READ_BLOCK: return ConnectedOpMode.READ_BLOCK;
				case Definitions.MODE_WRITE_BLOCK: return ConnectedOpMode.WRITE_BLOCK;
				// Unknown ids, including MODE_NORMAL and MODE_BATCH, come back as REACTIVE. An
				// enum value that was sent as 0 therefore reads back as REACTIVE, not as itself.
				default : return ConnectedOpMode.REACTIVE;
			}
		}

		public static int LookupDisConnectedOpMode(DisconnectedOpMode disconnectedMode)
		{
			switch (disconnectedMode)
			{
				case DisconnectedOpMode.TAG_VERIFY: return Definitions.DIS_MODE_TAG_VERIFY;
				case DisconnectedOpMode.TAG_STORE: return Definitions.DIS_MODE_TAG_STORE;
				case DisconnectedOpMode.JALSAVEXWEB: return Definitions.DIS_MODE_JALSAVEXWEB;
				// Unmapped values fall back to TAG_VERIFY in both directions, so the three mapped
				// modes round-trip exactly and anything else reads back as TAG_VERIFY. Id 7, for
				// example, becomes TAG_VERIFY.
				default : return Definitions.DIS_MODE_TAG_VERIFY; 
			}
		}

		public static DisconnectedOpMode LookupDisConnectedOpMode(int disconnectedModeId)
		{
			switch (disconnectedModeId)
			{
				case Definitions.DIS_MODE_TAG_VERIFY: return DisconnectedOpMode.TAG_VERIFY;
				case Definitions.DIS_MODE_TAG_STORE: return DisconnectedOpMode.TAG_STORE;
				case Definitions.DIS_MODE_JALSAVEXWEB: return DisconnectedOpMode.JALSAVEXWEB;
				default : return DisconnectedOpMode.TAG_VERIFY; 
			}
		}
		
	}
}
