namespace Jalsavex.Manager.FeedbackHandler
{
	/// <summary>
	/// What a feedback report tells of the machine: its Bluetooth stack and its computer. The
	/// InfoCollector fills these.
	/// </summary>
	public class MachineInfo
	{
		public BluetoothInfo BluetoothInfo;
		public Computer Computer;
	}

	public class BluetoothInfo
	{
		public Hardware[] Hardware;
		public Baracoda Baracoda;
	}

	/// <summary>
	/// Versions of the Baracoda stack: BM_Dll.dll's file version, the managed wrapper's assembly
	/// version and the DLL name under the stack's registry key.
	/// </summary>
	public class Baracoda
	{
		public string BMVersion;
		public string ManagedCVersion;
		public string RegistryKey;
	}

	public class Computer
	{
		public string FrameworkVersion;
		public string OperatingSystem;
	}

	/// <summary>
	/// One Bluetooth device of the machine: its description and manufacturer.
	/// </summary>
	public class Hardware
	{
		public string Make;
		public string Manufacturer;
	}
}
