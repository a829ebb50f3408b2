using System;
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

		public static byte[] GetHexBytes(string hexString)
		{
			ASCIIEncoding enc = new ASCIIEncoding();
			byte[] ba = enc.GetBytes(hexString);
			int start = 0;
			// The prefix is skipped only when at least two characters are present, so "0x" alone
			// gives an empty result.
			if ( ba.Length > 1 && (0x30 == ba[0] || 0x6F == ba[0] || 0x4F == ba[0] ) && 
				(0x78 == ba[1] || 0x58 == ba[1] ) )
			{
				// if the incoming string has a 0x prefix (the zero may also be an o or O)
				start = 2;
			}
			for (int j = start; j < ba.Length; j++)
			{
				if ( (0x30 > ba[j] || 0x39 < ba[j]) &&
					(0x41 > ba[j] || 0x46 < ba[j]) &&
					(0x61 > ba[j] || 0x66 < ba[j])  )
				{
					throw new FormatException("Invalid Hex String");
				}
				else if (0x41 <= ba[j] && 0x46 >= ba[j])
				{
					// This turns 'A' to 'F' (0x41 to 0x46) into 0x3A to 0x3F, so subtracting 48
					// later gives 10 to 15. Lowercase letters are shifted by 39 to the same range.
					ba[j] -= 7;
				}
				else if (0x61 <= ba[j] && 0x66 >= ba[j])
				{
					ba[j] -= 39;
				}
			}
			// The array length rounds up, so "ABC" gives 2 bytes, {0x0A, 0xBC}, with a lone
			// leading digit filling the first byte.
			byte[] retVal = new byte[(ba.Length - start + 1) / 2];
			// The even or odd test uses the full length including any "0x" prefix. Because the
			// prefix is 2 characters, this gives the same result as testing the digits alone.
			if (ba.Length % 2 == 0)
			{
				// even number of nibbles
				for (int k = 0; k < retVal.Length; k++)
					retVal[k] += (byte) (((ba[start + k * 2] - 48) * 16) + ba[start + k * 2 + 1] - 48);
			}
			else
			{
				// odd number of nibbles
				retVal[0] = (byte) (ba[start] - 48);
				for (int m = 1; m < retVal.Length; m++)
					retVal[m] += (byte) (((ba[start + m * 2 - 1] - 48) * 16) + ba[start + m * 2] - 48);
			}
			return retVal;
		}
	}
}
