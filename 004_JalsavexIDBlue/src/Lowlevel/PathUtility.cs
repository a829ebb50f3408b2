/*
 * Checks that the DLLs a Bluetooth connection method needs are present, throwing
 * FileNotFoundException for the first one missing. CheckBaracoda searches only \Windows.
 * CheckFranson searches \Windows and then the directory holding the executing assembly's first
 * module. The error text comes from a format string whose {0} is replaced by the missing DLL's
 * file name.
 */
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

namespace Jalsavex.IDBlue.Lowlevel
{
    internal class PathUtility
    {

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint GetWindowsDirectory(
           [Out] StringBuilder lpbuffer,
           uint usize);

		private static string[] baracodaDllList =  { "BM_Dll.dll", "BaraMan3Dll.dll" };

		private static string[] fransonDllList = { "BlueTools.dll", "BlueToolsMS.dll", "BlueToolsWC.dll", "BlueToolsWC150.dll" };

        /// <summary>
        /// Of the two methods, only Baracoda runs a file check from here.
        /// </summary>
        internal static void CheckForSupportLibraries(IDBlueConnectionMethod method)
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

        internal static void CheckBaracoda()
        {
            ArrayList baracodaDirList = new ArrayList();
            baracodaDirList.Add(@"\Windows");


            // Every name in the list must be found; the check stops and throws at the first name
            // that is absent from all listed directories.
            foreach(string s in baracodaDllList)
            {
                bool foundInDir = false;
                foreach(string dir in baracodaDirList)
                {
                    // Paths are joined with a backslash, so BM_Dll.dll is looked for as
                    // \Windows\BM_Dll.dll.
                    if (System.IO.File.Exists(dir + @"\" + s))
                    {
                        foundInDir = true;
                        break;
                    }
                }
                if (!foundInDir)
                {
                    throw new FileNotFoundException(
					string.Format(baracodaErrorMessage, s));
                }
            }
        }

        internal static void CheckFranson()
        {
            // The assembly's own directory is searched after \Windows, so a DLL placed beside the
            // application also satisfies the check.
            string curDir =
               Path.GetDirectoryName(
                  Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            ArrayList fransonDirList = new ArrayList();
            fransonDirList.Add(@"\Windows");
            fransonDirList.Add(curDir);

            foreach (string s in fransonDllList)
            {
                bool foundInDir = false;

                foreach (string dir in fransonDirList)
                {
                    if (System.IO.File.Exists(dir + @"\" + s))
                    {
                        foundInDir = true;
                        break;
                    }
                }
                if (!foundInDir)
                {
                    throw new FileNotFoundException(
                        string.Format(fransonErrorMessage, s));
                }
            }
        }
		
        /// <summary>
        /// Static initializers run before any static method of the class is used, so these messages
        /// are ready even though they are declared after the methods that format them.
        /// </summary>
        private static string baracodaErrorMessage =
        "Could not locate Bluetooth access library {0} in the \\Windows directory.  " + 
        "Please install the appropriate Baracoda Manager Bluetooth support libraries for PocketPC.";

		private static string fransonErrorMessage = "Could not locate Bluetooth access library {0}; please install the PocketPC Franson Bluetools support libraries";
    }
}
