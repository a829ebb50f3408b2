using System;
using System.Data;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IDBlueDemo
{
	public abstract class Utility
	{
		/// <summary>
		/// This method attempts to pull out the last known configuration that was used with this utility.
		/// This is writting to an XML file in the application directory and will be defaulted if the appliation
		/// is run for the first time.
		/// </summary>
		/// <returns>a Device class that contains the last known device used</returns>
		public static Jalsavex.IDBlue.Device GetDeviceSettings()
		{
			Jalsavex.IDBlue.Device d = null;

			DataSet ds = new DataSet();

			try
			{
				//get the path to the settings file
				string currAppDir =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				// Settings are kept beside the executable, so the program folder must be writable
				// for SetDeviceSettings to succeed.
				string configFile = currAppDir + "\\" + settingsFileName;

				FileInfo file = new FileInfo(configFile);

				//if it exists fill our DataSet with the data in the XML file
				if(file.Exists)
				{
					 // Only the first DeviceConfig row is used; a missing file, table or row gives
					 // null.
					 ds.ReadXml(configFile);

					//make sure the info we are retrieving is avaliable
					if(ds.Tables.Contains("DeviceConfig"))
					{
						// Columns missing from a hand-edited file throw here and the empty catch
						// returns null.
						DataRow[] rows = ds.Tables["DeviceConfig"].Select();

						//make sure we a row in the table
						if(rows != null && rows.Length > 0)
						{
							//build our Device class
							d = new Jalsavex.IDBlue.Device(rows[0]["DeviceName"].ToString(),
								rows[0]["DeviceAddress"].ToString());
						}
					
					}
				}
			}
			catch(Exception)
			{
			}
			// Null means no saved device or an unreadable file; callers must fall back to a
			// default.
			return d;
		}

		/// <summary>
		/// Saves the current Device Settings to the settings XML file
		/// </summary>
		/// <param name="dev">the device to save</param>
		/// <returns>true if saved false otherwise</returns>
		public static bool SetDeviceSettings(Jalsavex.IDBlue.Device dev)
		{
			DataSet ds = new DataSet();

			try
			{
				//get the path to the settings file
				string currAppDir =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				string configFile = currAppDir + "\\" + settingsFileName;

				FileInfo file = new FileInfo(configFile);
				
				//read the current settings if available
				if(file.Exists)
				{
                    // Existing content is loaded so other tables in the file survive the rewrite.
                    ds.ReadXml(configFile);
				}

				//make sure we have the base tables the XML file needs
				if(!ds.Tables.Contains("DeviceConfig"))
				{
					// Table and columns are created on demand, which lets a first run or a partial
					// file produce a valid layout.
					DataTable dtable = new DataTable();
					dtable.TableName = "DeviceConfig";

					ds.Tables.Add(dtable);
				}

				//make sure we have all the columns needed to save our settings
				if(!ds.Tables["DeviceConfig"].Columns.Contains("DeviceName"))
				{
					DataColumn col = new DataColumn();
					col.DataType = Type.GetType("System.String");
					col.ColumnName = "DeviceName";
					ds.Tables["DeviceConfig"].Columns.Add(col);
				}
				if(!ds.Tables["DeviceConfig"].Columns.Contains("DeviceAddress"))
				{
					DataColumn col = new DataColumn();
					col.DataType = Type.GetType("System.String");
					col.ColumnName = "DeviceAddress";
					ds.Tables["DeviceConfig"].Columns.Add(col);
				}

				//make according to an error that seems to occour if this is not done
				ds.Tables["DeviceConfig"].Clear();

				DataRow row = ds.Tables["DeviceConfig"].NewRow();

				row["DeviceName"] = dev.Name;
				row["DeviceAddress"] = dev.AddressStr;

				ds.Tables["DeviceConfig"].Rows.Add(row);

				//save our current settings
				ds.WriteXml(configFile);
			}
			catch(Exception)
			{
				// Any I/O or data error is reported only as false; nothing is shown to the user.
				return false;
			}
			return true;
		}

		private static string settingsFileName = "Config.xml";

		/// <summary>
		/// This method takes a UID of a tag and converts it to its hex string representation.
		/// </summary>
		public static string TagIdToString(byte[] tagId)
		{
			StringBuilder sb = new StringBuilder();

			foreach(byte b in tagId)
			{
				// Each byte gives two upper-case digits, e.g. {0x0A, 0xFF} gives "0AFF"; an empty
				// array gives "".
				sb.Append(b.ToString("X").PadLeft(2,'0'));
			}

			return sb.ToString();
		}
	}

	/// <summary>
	/// A valid callback delegate method must match this signature
	/// </summary>
	public delegate void MethodCallInvoker(object[] o);
}
