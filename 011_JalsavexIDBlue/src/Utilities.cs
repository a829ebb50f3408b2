namespace Jalsavex.IDBlue
{
	/// <summary>
	/// The IDBlue use this utility class for publicly
	/// availible method
	/// </summary>
	public abstract class Utilities
	{
		/// <summary>
		/// This method converts a sequence of bytes to a string
		/// </summary>
		/// <param name="tagId">byte array to be converted</param>
		public static string ConvertByteIdToString(byte[] tagId)
		{
			// A null id gives an empty string rather than throwing.
			if (tagId == null)
				return "";

			System.Text.StringBuilder strID = new
				System.Text.StringBuilder();

			// Each byte becomes two uppercase hex digits, padded with a leading zero. For example,
			// bytes 0x0A and 0xFF give "0AFF".
			for(int i=0; i<tagId.Length; i++)
				strID.Append
					(tagId[i].ToString("X").PadLeft(2,'0'));

			return strID.ToString();
		}// end convert method
	}// end utilityclass
}// end namespace
