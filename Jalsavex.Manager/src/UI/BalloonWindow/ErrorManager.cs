/*
 * Looks up error message text by id in this assembly's ExceptionStrings resources, which the
 * static constructor loads once. It can also fill numbered placeholders in the text with
 * string.Format.
 */
using System.Reflection;
using System.Resources;

namespace Jalsavex.Manager.UI.BalloonWindow
{
	internal class ErrorManager
	{
		private ErrorManager()
		{
		}
		private static ResourceManager __rm = null;
		static ErrorManager()
		{
			Assembly asm = Assembly.GetAssembly(typeof(ErrorManager));
			__rm = new ResourceManager("Jalsavex.Manager.UI.BalloonWindow.ExceptionStrings", asm);

		}
		public static string GetErrorString(string id)
		{
			return __rm.GetString(id);
		}
		public static string GetErrorString(string id, params object[] args)
		{
			string template = GetErrorString(id);
			return string.Format(template, args);
		}
	}
}
