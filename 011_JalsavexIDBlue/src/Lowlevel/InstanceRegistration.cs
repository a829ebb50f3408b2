/*
 * Caps how many instances can run at once by claiming one of seven named system mutexes as a slot.
 * Register walks the names in order, keeps the first mutex this process newly creates and returns
 * its index; ReleaseMutex or UnRegister later releases and closes that handle. isOnlyInstance
 * probes every name and counts those already held elsewhere.
 */
using System;
using System.Threading;

namespace Jalsavex.IDBlue.Lowlevel
{
	internal class InstanceRegistration
	{
		const int MaxInstanceCount = 7;

		private Mutex instanceMutex;
		private bool wasCreated = false;
		private string[] strList = new String[MaxInstanceCount];

		public InstanceRegistration()
		{
			strList[0] = "{9BCF8A90AAB3}";
			strList[1] = "{C696D91E8D83}";
			strList[2] = "{3D68D2DEABCA}";
			strList[3] = "{462477EABF2C}";
			strList[4] = "{0DFB705B2F2E}";
			strList[5] = "{CB323753AC78}";
			strList[6] = "{61AD0181D100}";
		}

		public int Register()
		{
			int index = 0;

			index = FindMutexIndex();
			if (index == -1)
			{
				throw ( new IDBlueInitException("Too many instances already created"));
			}

			if (index > MaxInstanceCount)
			{
				ReleaseMutex();
				throw (new IDBlueInitException("Too many instances already created"));
			}

			return index;
		}


		private int FindMutexIndex()
		{
			for(int i=0; i<strList.Length; i++)
			{
				// Asks for initial ownership; wasCreated is true only when this call created the
				// named mutex, and only then is the handle kept as the claimed slot.
				instanceMutex = new Mutex(true, strList[i], out wasCreated);

				if (wasCreated == true)
				{
					return i;
				}
				else
				{
					// Another holder has this name, so the handle is closed and the next name is
					// tried.
					instanceMutex.Close();
				}
			}

			// Returned when all seven names are already taken.
			return -1;
		}

		public bool isOnlyInstance()
		{
			int count = 0;
			for (int i=0;i<strList.Length;i++)
			{
				// Writes the shared wasCreated field, which ReleaseMutex checks afterwards.
				Mutex mutex = new Mutex(true, strList[i], out wasCreated);
				if (wasCreated == false)
				{
					count++;
					mutex.Close();
				}
				else
				{
					mutex.ReleaseMutex();
					mutex.Close();
				}
			}
			if (count >1)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public void ReleaseMutex()
		{
			if (wasCreated)
			{
				instanceMutex.ReleaseMutex();
				instanceMutex.Close();
			}
		}

		public void UnRegister()
		{
			ReleaseMutex();
		}
	}
}
