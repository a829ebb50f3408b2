namespace Jalsavex.IDBlue
{
    // Synchronous Blocking Events
    public delegate void DeviceActivated(); // When the user pulls the trigger
    /// <summary>
    /// Public signatures that reader applications subscribe with; changing them breaks callers
    /// built against the driver.
    /// </summary>
    public delegate void DeviceDeactivated(); // when the user releases
    public delegate void ButtonPressed(); // when the device raises an event that the button is pressed

    // Synchronous Events
    public delegate void SearchComplete();

    // When you want a true event to respond to

    public delegate void AsyncRead();
    public delegate void AsyncWrote();
    public delegate void AsyncTagEvent();
    public delegate void AsyncTagID();
    public delegate void DeviceEvent();
}
