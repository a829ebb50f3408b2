/*
 * Lists the four bootloader states; Idle is zero and so is the default value.
 */
namespace Jalsavex.Manager.Data
{
	public enum BootloaderState
	{
		Idle = 0,
		Synchronizing,
		Bootloading,
		Cancelled
	};
}
