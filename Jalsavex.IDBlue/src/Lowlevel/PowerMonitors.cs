using System;

namespace Jalsavex.IDBlue.Lowlevel
{
    /// <summary>
    /// Internal delegates used inside the driver; they share names with the public ones but sit in
    /// a different namespace.
    /// </summary>
    internal delegate void SearchComplete();
    internal delegate void PowerResumedDelegate();
    internal delegate void AsyncButtonPress();
    internal delegate void AsyncDriverTagEvent();
    internal delegate void AsyncReadBlock();
    internal delegate void AsyncTagIdRead();
    internal delegate void AsyncWroteBlock();
    internal delegate void ButtonPress();
    internal delegate void DeviceActivated();
    internal delegate void DeviceDeactivated();

    /// <summary>
    /// Bit values passed to RequestPowerNotifications and tested against the first field of
    /// POWER_BROADCAST, so they must match the native values.
    /// </summary>
    [FlagsAttribute]
    internal enum PowerEventType
    {
        PBT_TRANSITION = 0x00000001,
        PBT_RESUME = 0x00000002,
        PBT_POWERSTATUSCHANGE = 0x00000004,
        PBT_POWERINFOCHANGE = 0x00000008,
    };

    /// <summary>
    /// Stored at offset 4 of POWER_BROADCAST; several state bits can be set together.
    /// </summary>
    [FlagsAttribute]
    internal enum PowerState
    {
        // Power state on
        POWER_STATE_ON = 0x00010000,
        // Device is turned off (saved in registry)	
        POWER_STATE_OFF = 0x00020000,
        // Critical Power state, battery level has reached critically low level.	
        POWER_STATE_CRITICAL = 0x00040000,
        // Boot state. Never sent in notifications.	
        POWER_STATE_BOOT = 0x00080000,
        // Idle state (saved in the registry)	
        POWER_STATE_IDLE = 0x00100000,
        // Device is suspended (switched on) (UPS mode) or ready to receive an interrupt. 	
        POWER_STATE_SUSPEND = 0x00200000,
        // Reset state (switched on)
        POWER_STATE_RESET = 0x00800000,
    };


}
