using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;		//RegexOptions.IgnoreCase
using System.Runtime.InteropServices;		//Marshal
using Microsoft.Win32;
using Jalsavex.Manager.FeedbackHandler;

namespace Jalsavex.Manager.SystemInformation
{
	/// <summary>
	/// Thin wrapper over the ANSI SetupAPI calls, used to read the description and manufacturer of
	/// one device in a named device class.
	/// </summary>
	public class DeviceInfo
	{
		/* Declared constants */
		public const int DIGCF_PRESENT = 0x0002;  // return devices that are currently present in a system
		public const int MAX_DEV_LEN = 1000;	  // return description of devices upto limit
		public const int SPDRP_FRIENDLYNAME = 0xC;  //  (read/write)
		public const int SPDRP_DEVICEDESC = 0x0; //  (read/write)
		public const int SPDRP_MFG = 0xB;  //  (read/write)
		public const int SPDRP_DRIVER = 0x9; 
		
		/* Declared structures */
		[StructLayout(LayoutKind.Sequential)] public class SP_DEVINFO_DATA
		{
			/// <summary>
			/// Declared as a class so it is marshalled by reference, and field order must match the
			/// native structure.
			/// </summary>
			public int    cbSize;
			public System.Guid ClassGuid;
			public int    DevInst;  // DEVINST handle
			public ulong  Reserved;
		}

		/* Declared functions */
		/* enumerate the class to get a list of GUIDs for a device class name(single class only) */
		[DllImport("setupapi.dll")]
		public static extern bool SetupDiClassGuidsFromNameA(string ClassN, ref System.Guid guids,
			uint ClassNameSize, ref uint ReqSize);

		/* Returns a list of GUIDs representing device class */
		[DllImport("setupapi.dll")]
		public static extern IntPtr SetupDiGetClassDevsA(ref System.Guid ClassGuid, uint Enumerator, 
			IntPtr hwndParent, uint Flags);

		/* get device infodata for a device by looping through device list */
		[DllImport("setupapi.dll")]
		public static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, 
			DeviceInfo.SP_DEVINFO_DATA DeviceInfoData);

		/* Delete device info structure set */
		[DllImport("setupapi.dll")]
		public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		/* Get device friendly name */
		[DllImport("setupapi.dll")]
		public static extern bool SetupDiGetDeviceRegistryPropertyA(IntPtr DeviceInfoSet, 
			DeviceInfo.SP_DEVINFO_DATA DeviceInfoData, uint Property, 
			uint PropertyRegDataType, StringBuilder PropertyBuffer, 
			uint PropertyBufferSize, IntPtr RequiredSize);

		/// <summary>
		/// This function enumerates and returns a structure containing all the infomation about hardware devices in the given class
		/// </summary>
		/// <param name="DeviceIndex">Index of the device to query within the class</param>
		/// <param name="ClassName">Device class name</param>
		/// <param name="hw">Return information about a single hardware item</param>
		/// <returns>Error code</returns>
		public static int EnumerateDevices(uint DeviceIndex, string ClassName, Hardware hw)
		{
			// Return codes: 0 means hw was filled, -1 means DeviceIndex is past the last device,
			// -2 means the class name maps to no GUID, -3 means there is no device set, and -4
			// means a property could not be read. Only the first GUID of the class is enumerated.
			uint ReqCount = 0;
			System.Guid hwClass = System.Guid.Empty;
			System.Guid[] hwGuid = new System.Guid[1];
			IntPtr DeviceInfoSet;
			DeviceInfo.SP_DEVINFO_DATA devdata = new DeviceInfo.SP_DEVINFO_DATA();
			bool Success;

			// The first call passes a size of zero so Windows only reports in ReqCount how many
			// GUIDs the name maps to. A count of zero means the class name is unknown.
			Success = SetupDiClassGuidsFromNameA(ClassName, ref hwGuid[0], ReqCount, ref ReqCount);
			if(ReqCount == 0)
			{
				return -2; // no devices found
			}
			if(!Success) // There is a buffer overrun error here that is necessary to resize the output to the required size
			{
				// Redim the GUIDs array with the specified item count
				hwGuid = new System.Guid[ReqCount];
				// Retrieve the GUIDs for this class name
				Success = SetupDiClassGuidsFromNameA(ClassName, ref hwGuid[0], ReqCount, ref ReqCount);
				// Verify getclass ID name was successful and devices were found
				if(!Success || (ReqCount == 0))
				{
					return -2; // no devices found
				}
			}

			/* Get handle to list of all devices in system based on enumeration */
			DeviceInfoSet = SetupDiGetClassDevsA(ref hwGuid[0], 0, IntPtr.Zero, DIGCF_PRESENT);
			if((DeviceInfoSet.ToInt32() == -1)&&(!Success))
			{
				return -3; // no hardware devices in set
			}
			
			/* Get device data for current device */
			devdata.cbSize = 28;
			// SetupAPI rejects the call unless cbSize matches the structure size it expects. The
			// other fields are cleared before use.
			devdata.DevInst = 0;
			devdata.ClassGuid = System.Guid.Empty;
			devdata.Reserved = 0;
			// DeviceIndex is zero-based, and failure here is how the caller detects the end of the
			// list.
			Success = SetupDiEnumDeviceInfo(DeviceInfoSet, DeviceIndex, devdata); // select a device and get its info 
			if(!Success)
			{
				SetupDiDestroyDeviceInfoList(DeviceInfoSet); // deallocate memory
				return -1; // no devices left
			}
			
			StringBuilder sb = null;
			
			// Get device description
			sb = new StringBuilder();
			// Capacity and the size argument are both MAX_DEV_LEN, so the API cannot write past
			// the builder. A longer value makes the call fail, giving -4.
			sb.Capacity = MAX_DEV_LEN;			
			Success = SetupDiGetDeviceRegistryPropertyA(DeviceInfoSet, devdata, SPDRP_DEVICEDESC,0,sb,MAX_DEV_LEN,IntPtr.Zero);
			if(Success)
			{
				hw.Make = sb.ToString();
			}
			else
			{
				SetupDiDestroyDeviceInfoList(DeviceInfoSet); // deallocate memory
				return -4; // could not get device description
			}

			// Get device manufacturer
			sb = new StringBuilder();
			sb.Capacity = MAX_DEV_LEN;			
			// A missing manufacturer is also reported as -4, so the caller drops the device.
			Success = SetupDiGetDeviceRegistryPropertyA(DeviceInfoSet, devdata, SPDRP_MFG,0,sb,MAX_DEV_LEN,IntPtr.Zero);
			if(Success)
			{
				hw.Manufacturer = sb.ToString();
			}
			else
			{
				SetupDiDestroyDeviceInfoList(DeviceInfoSet); // deallocate memory
				return -4; // could not get device description
			}
			SetupDiDestroyDeviceInfoList(DeviceInfoSet); // deallocate memory
			return 0; // successful exec, returns all info
		}//EnumerateDevices
	}//class

    /// <summary>
    /// Gathers OS, .NET and Bluetooth stack details into a MachineInfo for feedback reports.
    /// </summary>
    public class InfoCollector
    {

        [StructLayout(LayoutKind.Sequential)]
        public struct OSVERSIONINFO
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// ByValTStr with SizeConst 128 matches the fixed 128-character service pack buffer in
            /// the native structure.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szCSDVersion;
        }

        [DllImport("kernel32.Dll")]
        public static extern short GetVersionEx(ref OSVERSIONINFO o);
        
        string className = "Bluetooth";
        public InfoCollector()
        {


        }

        /// <summary>
        /// The sub-objects are created here because the fill methods write into them and never
        /// create them.
        /// </summary>
        public MachineInfo GetMachineInfo()
        {
            MachineInfo mInfo = new MachineInfo();
            mInfo.BluetoothInfo = new BluetoothInfo();
            mInfo.BluetoothInfo.Baracoda = new Baracoda();
            mInfo.Computer = new Computer();

            GetBluetoothInformation(mInfo.BluetoothInfo);
            GetComputerInformation(mInfo.Computer);

            return mInfo;
        }

        private string GetServicePack()
        {
            OSVERSIONINFO osvi;
            osvi = new OSVERSIONINFO();
            // GetVersionEx reads this size to tell which structure it was given, so it must be set
            // before the call.
            osvi.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO));
            GetVersionEx(ref osvi);
            if (osvi.szCSDVersion == "")
                return "";
            else
                return osvi.szCSDVersion;
        }
        private string GetOS()
        {
            return Environment.OSVersion.ToString();
        }

        private string GetNETVersion()
        {
            return Environment.Version.ToString();
        }
        private void GetComputerInformation(Computer comp)
        {
            comp.FrameworkVersion = GetNETVersion();
            // With no service pack the result ends in a trailing space.
            comp.OperatingSystem = GetOS() + " " + GetServicePack();
        }

        private void GetBluetoothInformation(BluetoothInfo bt)
        {
            bt.Hardware = GetBluetoothHardware();

            // GetVersionInfo throws FileNotFoundException if BM_Dll.dll is not in the system
            // directory, so the version is left null in that case.
            string bmDllPath = System.Environment.SystemDirectory + "\\BM_Dll.dll";
            FileVersionInfo d = System.IO.File.Exists(bmDllPath) ? FileVersionInfo.GetVersionInfo(bmDllPath) : null;
            string fileversion = d != null ? d.FileVersion : null;

            bt.Baracoda.BMVersion = fileversion;

            Assembly[] assems = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assems)
            {
                // This is a case-insensitive substring match on the full assembly name. Only the
                // first loaded match counts, and ManagedCVersion is not assigned if none is
                // loaded.
                if (Regex.IsMatch(a.FullName, "managedc", RegexOptions.IgnoreCase))
                {
                    // ToString(4) gives all four parts, e.g. 1.2.0.0.
                    bt.Baracoda.ManagedCVersion = a.GetName().Version.ToString(4);
                    break;
                }
            }

            RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
            // If the key or its Dll_Name value is missing, RegistryKey is left null.
            RegistryKey k = localMachine.OpenSubKey(@"SOFTWARE\Baracoda\BM_Dll");
            object dllName = k != null ? k.GetValue("Dll_Name") : null;
            bt.Baracoda.RegistryKey = dllName != null ? dllName.ToString() : null;
        }

        /// <summary>
        /// Walks indexes from 0 until EnumerateDevices reports the end (-1) or an unknown class
        /// (-2). Devices whose properties cannot be read are skipped.
        /// </summary>
        private Hardware[] GetBluetoothHardware()
        {
            uint index = 0;
            int result = 0;

            ArrayList hardwareItems = new ArrayList();
            while (true)
            {
                Hardware hw = new Hardware();
                result = DeviceInfo.EnumerateDevices(index, className, hw);
                // The index advances before the result check, so a skipped device does not stall
                // the loop.
                index++;
                if (result == -2 || result == -1)
                {
                    break;
                }
                if (result == 0)
                {
                    hardwareItems.Add(hw);
                }
            }

            Hardware[] hwItems = new Hardware[hardwareItems.Count];
            int count = 0;
            foreach (Hardware h in hardwareItems)
            {
                hwItems[count] = h;
                count++;
            }

            return hwItems;
        }
    }//class InfoCollector
}//namespace
