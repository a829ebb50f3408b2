	
/*
 * Names the four states a bootloader run can be in, including cancellation.
 */
namespace IDBlue.Manager.Data
{
	public enum BootloaderState 
	{
		Idle,
		Synchronizing,
		Bootloading,
		Cancelled,
        
	}
}
