/*
 * Shared enumerations for the IDBlue driver cover asynchronous event kinds, internal device
 * property ids, error codes, beep tones, RFID protocols, connected and disconnected operating
 * modes, connection methods and command results. Some enums give explicit values. The rest take
 * the language default: the first member is 0 and each later member is one more than the one
 * before it. In those implicit enums, inserting, removing or reordering a member changes the
 * numbers of every member after it.
 */
using System;

namespace Jalsavex.IDBlue 
{
    public enum AsyncEvents
    {
        NONE = 0,
        TAG_ID = 1,
        READ_BLOCK = 2,
        WRITE_BLOCK = 3,
        BUTTON_PRESS = 4,
        READ_BLOCKS = 5
    };

    /// <summary>
    /// Ids run from 0x00 to 0x0E in order with no gaps.
    /// </summary>
    internal enum Property
    {
        ContinuousScanEnable = 0x00, // ENABLES TagIDs to be sent to front-end Tablet (if the tablet is connected).  Also stops flash-read.
        EnforceTimestamp = 0x01,
        DuplicateElimination = 0x02,
        TimeStamp = 0x03,
        DisconnectedMode = 0x04,
        ConnectedMode = 0x05,
        RfidProtocol = 0x06,
        Buzzer = 0x07,
        DeviceTimeout = 0x08,
        RfidTimeout = 0x09,
        BluetoothTimeout = 0x0A,
        ContinuousScanTimeout = 0x0B,
        BlockIndex = 0x0C,
        BlockData = 0x0D,
        BlockCount = 0x0E
    };

    public enum ErrorCode
    {
        Success,                      // 0
        MediaNotFound,
        WriteFailed,
        ReadFailed,
        ConnectFailed,
        CommandFailed,
    }

    /// <summary>
    /// The values are implicit: Low is 0 and each member counts up to LongHigh at 5.
    /// </summary>
    public enum BeepType
    {
        Low,
        High,
        High2Low,
        Low2High,
        LongLow,
        LongHigh,
    } // ALWAYS match these to firmware

    /// <summary>
    /// The values are explicit, so reordering these members does not change what they stand for.
    /// </summary>
    public enum RFIDProtocol
    {
        ISO15693 = 0x00,
        TAGIT = 0x01,
        INSIDE = 0x02
    } // ALWAYS match these to firmware

    // Connected, Disconnected Modes

    public enum DisconnectedOpMode
    {
        TAG_VERIFY = 0x00,
        TAG_STORE = 0x01,
        JALSAVEXWEB = 0x02
    }

    public enum ConnectedOpMode
    {
        /// <summary>
        /// No member takes 0x02, so REACTIVE is 0x01 and TAGID is 0x03.
        /// </summary>
        NORMAL = 0x00, // Definitions.MODE_NORMAL
        REACTIVE = 0x01,
        TAGID = 0x03,
        READ_BLOCK = 0x04,
        WRITE_BLOCK = 0x05,
        READ_BLOCKS = 0x06
    }

    public enum IDBlueConnectionMethod
    {
        Baracoda,
        /// <summary>
        /// The false argument makes using this value a compiler warning, not an error. The value
        /// keeps slot 1, so Bluetooth stays 2, Serial 3 and Franson 4.
        /// </summary>
        [Obsolete("This value is obsolete; please use IDBlueConnectionMethod.Serial instead", false)] SerialIO,
        Bluetooth,
        Serial,
        Franson
    }

    #region improved/asynchronous network operation enumerations

    /// <summary>
    /// The values are implicit, from None at 0 to ReadBlocks at 5. These numbers are separate from
    /// AsyncEvents, which uses 5 for READ_BLOCKS.
    /// </summary>
    internal enum AsyncEventType
    {
        None,
        Button,
        Select,
        Read,
        Wrote,
        ReadBlocks,
    };

    internal enum CommandStatus
    {
        Ok,
        Timeout,
        Error,
        Failed,
        NoData,
        ButtonPress, // raised when the transceiver's button is pressed
        Bootloader,
    };

    #endregion


}
