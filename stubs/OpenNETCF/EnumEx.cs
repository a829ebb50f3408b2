// Stand-in for OpenNETCF's EnumEx, which gives the Compact Framework the System.Enum members
// it lacks; on the full framework (and Mono) it hands on to System.Enum.
using System;

namespace OpenNETCF
{
    public sealed class EnumEx
    {
        private EnumEx()
        {
        }

        public static object Parse(Type enumType, string value, bool ignoreCase)
        {
            return Enum.Parse(enumType, value, ignoreCase);
        }

        public static string[] GetNames(Type enumType)
        {
            return Enum.GetNames(enumType);
        }

        public static string GetName(Type enumType, object value)
        {
            return Enum.GetName(enumType, value);
        }
    }
}
