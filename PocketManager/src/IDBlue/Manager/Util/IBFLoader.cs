using Jalsavex.Manager.Data;

namespace IDBlue.Manager.Util
{
	/// <summary>
	/// Reads an IDBlue firmware file (.ibf: XML with the Intel-HEX image and its versions).
	/// </summary>
	public class IBFLoader
	{
		private IBFLoader()
		{
		}

		/// <summary>
		/// Throws when the file is missing, is not firmware XML, or its image does not decode.
		/// </summary>
		public static FirmwareData FromFile(string fileName)
		{
			BootloaderData data = new BootloaderData();
			data.LoadFromFile(fileName);
			return data.Firmware;
		}
	}
}
