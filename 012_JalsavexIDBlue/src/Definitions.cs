/*
 * Collects the byte values of the device's command protocol, the mode, RF protocol and bootloader
 * constants, and the mappings between the public mode enums and the numeric mode ids sent to the
 * unit. Commands cast a CMD value to a byte to get the first byte of their request, and each pair
 * of lookups translates a mode in both directions.
 */
namespace Jalsavex.IDBlue
{
    /// <summary>
    /// Definitions contains definitions of XAggro private protocol information.
    /// </summary>
    class Definitions
    {
        /// <summary>
        /// The first and last bytes equal CMD.ASYNC (0x70).
        /// </summary>
        public static readonly byte[] AsyncResponseBuffer = {0x70, 0x00, 0x00, 0x70};

        /// <summary>
        /// Bootload modes for the bootloader.
        /// </summary>
        public enum BootLoadMode
        {
            /// <summary>
            /// The members take the default values 0 to 3 in the order they are declared, so
            /// reordering them changes their numeric values.
            /// </summary>
            State,
            Init,
            Running,
            Stopped,
        }

        /// <summary>
        /// Two pairs share a value: BUTTON and SET_CONNECTED_MODE are both 0xFF, and
        /// TAG_STORE_CLEAR and SET_SCANNING are both 0x32. A byte cast back to CMD therefore cannot
        /// tell the members of a pair apart.
        /// </summary>
        internal enum CMD
        {
            NO_OP			= 0x00,
            TAG_ID			= 0x01,
            SELECT			= 0x02,
            SAVE_SESSION_AS_DEFAULT = 0x10,
            LOAD_DEFAULT_AS_SESSION = 0x11,
            READ_BLOCK		= 0x12,
            READ_BLOCKS		= 0x13,
            WRITE_BLOCK		= 0x15,
            WRITE_BLOCKS	= 0x16,
            GET_TAG_INFO	= 0x18,
            LOCK_BLOCK		= 0x19,
            SET_RF_PROTOCOL	= 0x20,
            GET_RF_PROTOCOL	= 0x21,
            GET_STATUS		= 0x23,
            SET_MODE		= 0x24,
            GET_MODE		= 0x25,
            SET_DEFAULT_CONFIG = 0x26,
            GET_DEFAULT_CONFIG = 0x27,
            START_BOOTLOAD = 0x30,
            TAG_STORE_SYNCH = 0x31,
            TAG_STORE_CLEAR = 0x32,
            GET_BT_PIN = 0x41,
            SET_BT_PIN = 0x40,
            SET_BT_NAME = 0x42,
            GET_BT_NAME = 0x43,
            SET_BT_SNIFF = 0x44,
            GET_BT_SNIFF = 0x45,
            SET_BT_PAGE_SCAN = 0x46,
            GET_BT_PAGE_SCAN = 0x47,
            SET_BT_INQUIRY_SCAN = 0x48,
            GET_BT_INQUIRY_SCAN = 0x49,
            REQ_START		= 0x80,
            REQ_DONE		= 0x88,
            NACK            = 0x1F,
            BUTTON          = 0xFF,
            ASYNC           = 0x70,
            SET_DISCONNECTED_MODE = 0x2A,
            GET_DISCONNECTED_MODE = 0x2B,
            SET_SESSION_CONFIG = 0x2E,
            GET_SESSION_CONFIG = 0x2F,
            SET_TIME = 0x28,
            GET_TIME = 0x29,
            GET_ENTRY_COUNT = 0x60,
            GET_ENTRY = 0x61,
            CLEAR_ENTRIES = 0x62,
            POWER_DOWN = 0x91,
            RESET_STATE = 0xA0,
            TURN_OFF_BT = 0x92,
            SET_BUZZER = 0x2C,
            GET_BUZZER = 0x2D,
            SET_PROPERTY = 0x08,
            GET_PROPERTY = 0x09,
            SET_CONNECTED_MODE = 0xFF,
            SET_SCANNING = 0x32,
            TEST_OPERATION = 0x99,
            BEEP = 0x03,
        };

        /// <summary>
        /// The private constructor keeps the class from being instantiated; every member is static,
        /// a constant or a nested enum.
        /// </summary>
        private Definitions() {}

        /// <summary>
        /// Numeric ids for the connected modes. The value 2 is not used, and neither lookup ever
        /// produces MODE_BATCH.
        /// </summary>
        public const int MODE_NORMAL  = 0;
        public const int MODE_REACTIVE= 1;
        public const int MODE_TAG_ID  = 3;
        public const int MODE_READ_BLOCK = 4;
        public const int MODE_WRITE_BLOCK = 5;
        public const int MODE_BATCH   = 8;

        /// <summary>
        /// Numeric ids for the disconnected modes, converted by the LookupDisConnectedOpMode pair.
        /// </summary>
        public const int DIS_MODE_TAG_VERIFY = 0;
        public const int DIS_MODE_TAG_STORE = 1;
        public const int DIS_MODE_JALSAVEXWEB = 2;

        /// <summary>
        /// An enum value with no case of its own falls to MODE_NORMAL (0).
        /// </summary>
        public static int LookupConnectedOpMode(ConnectedOpMode connectedMode)
        {
            switch (connectedMode)
            {
                case ConnectedOpMode.REACTIVE:
                    return MODE_REACTIVE;
                case ConnectedOpMode.TAGID:
                    return MODE_TAG_ID;
                case ConnectedOpMode.READ_BLOCK:
                    return MODE_READ_BLOCK;
                case ConnectedOpMode.WRITE_BLOCK:
                    return MODE_WRITE_BLOCK;
                default:
                    return MODE_NORMAL;
            }
        }

        /// <summary>
        /// Ids with no case, including MODE_NORMAL and MODE_BATCH, come back as REACTIVE, so a mode
        /// that went out as MODE_NORMAL returns as REACTIVE.
        /// </summary>
        public static ConnectedOpMode LookupConnectedOpMode(int connectedModeId)
        {
            switch (connectedModeId)
            {
                case MODE_REACTIVE:
                    return ConnectedOpMode.REACTIVE;
                case MODE_TAG_ID:
                    return ConnectedOpMode.TAGID;
                case MODE_READ_BLOCK:
                    return ConnectedOpMode.READ_BLOCK;
                case MODE_WRITE_BLOCK:
                    return ConnectedOpMode.WRITE_BLOCK;
                default:
                    return ConnectedOpMode.REACTIVE;
            }
        }

        /// <summary>
        /// Any mode other than TAG_STORE maps to TAG_VERIFY, so DIS_MODE_JALSAVEXWEB is never
        /// produced.
        /// </summary>
        public static int LookupDisConnectedOpMode(DisconnectedOpMode disconnectedMode)
        {
            switch (disconnectedMode)
            {
                case DisconnectedOpMode.TAG_VERIFY:
                    return DIS_MODE_TAG_VERIFY;
                case DisconnectedOpMode.TAG_STORE:
                    return DIS_MODE_TAG_STORE;
                default:
                    return DIS_MODE_TAG_VERIFY;
            }
        }

        /// <summary>
        /// DIS_MODE_JALSAVEXWEB (2) and any unknown id read back as TAG_VERIFY.
        /// </summary>
        public static DisconnectedOpMode LookupDisConnectedOpMode(int disconnectedModeId)
        {
            switch (disconnectedModeId)
            {
                case DIS_MODE_TAG_VERIFY:
                    return DisconnectedOpMode.TAG_VERIFY;
                case DIS_MODE_TAG_STORE:
                    return DisconnectedOpMode.TAG_STORE;
                default:
                    return DisconnectedOpMode.TAG_VERIFY;
            }
        }

        /// <summary>
        /// The RF protocol ids are not contiguous: 1, 2, 3 and 5.
        /// </summary>
        public const int PROTOCOL_ISO15693    = 1;
        public const int PROTOCOL_TAGIT       = 2;
        public const int PROTOCOL_INSIDE      = 5;
        public const int PROTOCOL_ISO14443A   = 3;

        /// <summary>
        /// BOOTLOADER_MODE and BL_BOOT_NOTIFY share the value 0x3C, so a received 0x3C matches
        /// both.
        /// </summary>
        public const byte BOOTLOADER_MODE = 0x3C;
        public const byte BL_OK = 0x21;
        public const byte BL_BOOT_NOTIFY = 0x3C;
        public const byte BL_BOOT_ACK = 0x3E;
        public const byte BL_CHECKSUM_FAILED = 0x40;
        public const byte BL_VERIFY_FAILED = 0x24;
    }
}
