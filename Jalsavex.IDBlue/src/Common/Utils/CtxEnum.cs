/*
 * Routes enum parsing and name lookups through OpenNETCF.EnumEx, and the private constructor
 * leaves only the static methods usable.
 */
using System;
using OpenNETCF;

namespace Jalsavex.IDBlue.Common.Utils
{
	/// <summary>
	/// Summary description for CtxEnum.
	///
	/// Genesis wrapper for EnumEx.
	/// </summary>
	internal class CtxEnum
	{
		private CtxEnum()
		{
		}

		public static object Parse(Type t, string val, bool ignoreCase)
		{
			// ignoreCase is passed through unchanged.
			return OpenNETCF.EnumEx.Parse(t, val, ignoreCase);
		}

		public static string[] GetNames(Type t)
		{
			return OpenNETCF.EnumEx.GetNames(t);
		}

		public static string GetName(Type t, object val)
		{
			return OpenNETCF.EnumEx.GetName(t, val);
		}
	}
}
