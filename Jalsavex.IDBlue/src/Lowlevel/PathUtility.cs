/*
 * Checks that the Bluetooth support DLLs exist on disk, throwing FileNotFoundException that names
 * the first one missing. Each check walks its DLL list in order and probes every directory in its
 * search list with File.Exists, stopping at the first hit.
 */
using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Summary description for PathUtility.
	/// </summary>
	internal class PathUtility 
	{
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern uint GetWindowsDirectory([Out] System.Text.StringBuilder lpbuffer, uint usize);

		static string[] baracodaDllList = {"BM_Dll.dll", "BaraMan3Dll.dll"};
		static string[] fransonDllList = {"BlueTools.dll", "BlueToolsMS.dll", "BlueToolsWC.dll", "BlueToolsWC150.dll"};
		static string baracodaErrorMessage = "Could not locate Bluetooth access library {0} in the \\Windows directory.  Please install the appropriate Baracoda Manager Bluetooth support libraries for PocketPC.";
		static string fransonErrorMessage = "Could not locate Bluetooth access library {0}; please install the PocketPC Franson Bluetools support libraries";

		/// <summary>
		/// Only the Baracoda method is checked here: Franson returns at once without calling
		/// CheckFranson, and any other value does nothing.
		/// </summary>
		static internal void CheckForSupportLibraries(IDBlueConnectionMethod method)
		{
			if (method == IDBlueConnectionMethod.Franson)
			{ 
				return;
			}
			else if (method == IDBlueConnectionMethod.Baracoda)
			{
				CheckBaracoda();
			}
		}

		/// <summary>
		/// Searches only \Windows, and both listed DLLs must be there.
		/// </summary>
		static internal void CheckBaracoda()
		{
			ArrayList pathList = new ArrayList();
			pathList.Add(@"\Windows");
			bool found;

			foreach (string dll in baracodaDllList)
			{
				found = false;
				foreach (string path in pathList)
				{
					if (File.Exists(path +@"\"+ dll))
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					throw new FileNotFoundException(string.Format(baracodaErrorMessage, dll));
				}
			}
		}

		static internal void CheckFranson()
		{
			// Franson libraries may also sit beside the program: the directory of the executing
			// assembly's first module is searched after \Windows.
			string executableDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			ArrayList pathList = new ArrayList();
			pathList.Add(@"\Windows");
			pathList.Add(executableDir);
			bool found;

			foreach (string dll in fransonDllList)
			{
				found = false;
				foreach (string path in pathList)
				{
					// Paths are joined with a backslash, giving for example
					// \Windows\BlueTools.dll.
					if (File.Exists(path +@"\"+ dll))
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					throw new FileNotFoundException(string.Format(fransonErrorMessage, dll));
				}
			}
		}
	}
}
