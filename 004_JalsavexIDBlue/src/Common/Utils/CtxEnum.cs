/*
 * Passes enum parsing and name lookups straight to OpenNETCF's EnumEx; the private constructor
 * means only the static members can be used.
 */
using System;
using OpenNETCF;

namespace Jalsavex.IDBlue.Common.Utils
{
    internal class CtxEnum
    {
        private CtxEnum()
        {
        }

        public static Object Parse(Type t, string val, bool ignoreCase)
        {
            return OpenNETCF.EnumEx.Parse(t, val, ignoreCase);
        }

        public static string[] GetNames(Type t)
        {
            return OpenNETCF.EnumEx.GetNames(t);
        }

        public static String GetName(Type t, Object val)
        {
            return OpenNETCF.EnumEx.GetName(t, val);
        }
    }
}
