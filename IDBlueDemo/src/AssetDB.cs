using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace IDBlueDemo
{
	/// <summary>
	/// The department lookup table: each department name ("val") has the one-byte lookup value
	/// ("key") that is written to a tag. It is read from AssetDB.xml beside the program.
	/// </summary>
	internal class AssetDB
	{
		private static string dbFileName = "AssetDB.xml";
		private DataSet ds = new DataSet();

		/// <summary>
		/// Throws when the file is missing or holds no Lookup table.
		/// </summary>
		public AssetDB()
		{
			string currAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			ds.ReadXml(currAppDir + "\\" + dbFileName);
			if (!ds.Tables.Contains("Lookup"))
				throw new DataException("No Lookup table in " + dbFileName);
		}

		public DataTable LookupTable
		{
			get { return ds.Tables["Lookup"]; }
		}

		/// <summary>
		/// Gives the department for a lookup value; false and null when there is none.
		/// </summary>
		public bool ResolveLookupValueToString(int lookupVal, out string val)
		{
			foreach (DataRow dr in LookupTable.Rows)
			{
				if (Convert.ToInt32(dr["key"]) == lookupVal)
				{
					val = dr["val"].ToString();
					return true;
				}
			}
			val = null;
			return false;
		}

		/// <summary>
		/// Gives the lookup value for a department; false and 0 when there is none.
		/// </summary>
		public bool ResolveStringToLookupValue(string val, out int lookupVal)
		{
			foreach (DataRow dr in LookupTable.Rows)
			{
				if (dr["val"].ToString() == val)
				{
					lookupVal = Convert.ToInt32(dr["key"]);
					return true;
				}
			}
			lookupVal = 0;
			return false;
		}
	}
}
