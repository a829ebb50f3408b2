using System.Text;
using Jalsavex.IDBlue.Common.Commands;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Provides a couple of utility methods for converting IDBlue related byte[]s into Hex strings, and vice-versa.
	/// </summary>
	public abstract class Utilities
	{
		/// <summary>
		/// Converts a tag id byte[] into a Hex string (with leading zeros) suitable for printing out to console or textbox.
		/// </summary>
		/// <param name="tagId">Tag ID to convert.</param>
		/// <returns>Hex representation of Tag ID.</returns>
		public static string ConvertByteIdToString(byte [] tagId)
		{
			// A null id gives an empty string instead of throwing.
			if (tagId == null)
			{
				return "";
			}

			StringBuilder sb = new StringBuilder();

			for(int i=0;i<tagId.Length;i++)
			{
				// PadLeft keeps every byte at two digits, so {0x0A, 0xFF} becomes "0AFF" and not
				// "AFF".
				sb.Append(tagId[i].ToString("X").PadLeft(2,'0'));
			}

			return sb.ToString();

		}
	}
}
