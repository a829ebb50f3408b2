/*
 * Confirms that the required unmanaged library is present before it is used, by building a list of
 * directories and testing each one for the file. CheckForSupportLibraries rebuilds that list on
 * every call, then throws FileNotFoundException for the first name it can't find, so a caller only
 * ever sees true or an exception.
 */
using System;
using System.
    Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Provides utility functions for loading an unmanaged DLL.
	/// </summary>
	internal class PathUtility
	{
        private static ArrayList searchDirs;
        [DllImport("kernel32.dll", SetLastError = true, CharSet=CharSet.Auto)]
        static extern UInt32 GetWindowsDirectory([Out] StringBuilder lpbuffer, UInt32 usize) ;

		/// <summary>
		/// Private constructor; the class is used only through its static members.
		/// </summary>
		private PathUtility()
		{
		}

        /// <summary>
        /// Check for the existance of required library.
        /// </summary>
        internal static bool CheckForSupportLibraries()
        {
            InitSearchDirs();

            // Only one library is checked; add further names here.
            string[] supportDllNames = new string[] { "BM_Dll.dll"};
            foreach (string currentFileName in supportDllNames)
            {
                bool found = false;
                foreach (string path in searchDirs)
                {
                    if (File.Exists(path + "\\" + currentFileName))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // The second argument places the missing file name in the exception's FileName
                    // property.
                    throw new FileNotFoundException("Error: could not find Bluetooth access library " + currentFileName, currentFileName);
                }
            }
            return true;
        }

        private static void InitSearchDirs()
        {
            // Search order: the current directory, the system directory, the Windows directory,
            // then each PATH entry in turn.
            searchDirs = new ArrayList();
            searchDirs.Add(Directory.GetCurrentDirectory());
            searchDirs.Add(Environment.SystemDirectory);

            StringBuilder dir = new StringBuilder(255);
            UInt32 result = GetWindowsDirectory(dir, 255);
            // GetWindowsDirectory returns zero on failure, and in that case the entry is skipped.
            if (result > 0)
            {
                string winDir = dir.ToString() ;
                searchDirs.Add(winDir);
            }

            string path = Environment.GetEnvironmentVariable("PATH");
            // Splits PATH on semicolons, so "C:\a;C:\b" adds two entries, and an empty segment
            // adds an empty string.
            foreach (string pathDir in path.Split(';'))
            {
                searchDirs.Add(pathDir);
            }
        }
	}
}
