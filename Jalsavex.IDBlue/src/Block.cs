using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Block object contains up to 4 bytes. 
	/// For Writes, if less than 4 bytes are explicity set, the remaining empty data bytes will be padded with zero.
	/// For Reads, data returned is always 4 bytes; empty data bytes will be zero.
	/// </summary>
	public class Block
	{
		#region Private Fields
		private byte[] data;
		#endregion

		#region Constructors
		public Block(byte[] d)
		{
			// Null input leaves data null, and Clone and the Data getter then fail or return
			// null; input under 4 bytes is padded with zero; arrays longer than 4 bytes are kept whole.
			if (d == null)
				return;

			// Allocate byte array.
			data = new byte[Math.Max(d.Length, 4)];

			// Copy array.
			d.CopyTo(data, 0);
		}

		public Block()
		{
			// A new array is already all zero, so the Clear here changes nothing.
			data = new byte[4];
			Array.Clear(data, 0, 4);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Contains a block of up to 4 bytes. Empty bytes should be zero.
		/// </summary>
		public byte[] Data
		{
			get { return data; }
			set
			{
				// Copying in both the setter and the constructor keeps later changes to the
				// caller's array out of the block; the getter returns the internal array itself.
				data = new byte[value.Length];
				Array.Copy(value, 0, data, 0, value.Length);
			}
		}
		#endregion

		/// <summary>
		/// Creates new Block instance with same data as current one.
		/// </summary>
		/// <returns>The new Block instance.</returns>
		public Block Clone()
		{
			byte[] d = new byte[data.Length];

			Array.Copy(data, 0, d, 0, data.Length);

			return new Block(d);
		}

		///<summary>
		/// Returns string like: xx:xx:xx:xx, where xx are hexadecimal values.
		///</summary>
		///<returns>The formatted block.</returns>
		public override string ToString()
		{
			if (data == null)
				return base.ToString();

			if (data.Length == 0)
				return base.ToString();

			StringBuilder sb = new StringBuilder();

			// PadLeft keeps every byte two digits wide, for example 0x0A, 0xFF, 0x00, 0x01 gives
			// 0A:FF:00:01.
			sb.Append(data[0].ToString("X").PadLeft(2, '0'));

			for (int i=1; i<data.Length; ++i)
			{
				sb.Append(":");
				sb.Append(data[i].ToString("X").PadLeft(2, '0'));
			}

			return sb.ToString();
		}
	}
}
