/*
 * Declares parameterless internal delegates for low-level notifications. Three of them share names
 * with public delegates in Jalsavex.IDBlue, and inside this namespace those names resolve to
 * these.
 */
namespace Jalsavex.IDBlue.Lowlevel {
    internal delegate void SearchComplete();

    internal delegate void DeviceActivated();

    internal delegate void DeviceDeactivated();

    internal delegate void AsyncTagIdRead();

    internal delegate void AsyncReadBlock();

    internal delegate void AsyncWroteBlock();

    internal delegate void ButtonPress();

    internal delegate void AsyncButtonPress();

    internal delegate void AsyncDriverTagEvent();
}
