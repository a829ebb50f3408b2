/*
 * Builds new arrays from existing ones while keeping the element type: Resize copies into a new
 * length, and Insert splices one array's items in at an index, keeping the source's lower bound.
 */
using System;

namespace MivoTix.Algorithms
{
	public class ArrayUtils
	{
		private ArrayUtils()
		{
		}

		/// <summary>
		/// The result is zero-based; a shorter size drops the tail, and a longer one leaves default
		/// values at the end.
		/// </summary>
		public static System.Array Resize(System.Array array, int size)
		{
			System.Type t = array.GetType().GetElementType();
			System.Array newArray = System.Array.CreateInstance(t, size);
			System.Array.Copy(array, 0, newArray, 0, System.Math.Min(array.Length, size));
			return newArray;
		}

		public static System.Array Insert(System.Array array, int index, System.Array values)
		{
			if (array == null)
			{
				throw new System.ArgumentNullException("array");
			}

			if (values == null)
			{
				throw new System.ArgumentNullException("values");
			}

			if (array != null && array.Rank != 1)
			{
				throw new System.ArgumentException("Multidimansional arrays not supported.");
			}

			int lb = array.GetLowerBound(0);
			int ub = array.GetUpperBound(0);
			// Only an index that holds an element is accepted, so nothing can be appended after
			// the last element.
			if (index < lb || index > ub)
			{
				throw new System.ArgumentOutOfRangeException("index", "Index was out of range. Index must refer to a location within the array.");
			}

			System.Type t = array.GetType().GetElementType();
			int length = array.Length + values.Length;
			int[] lBounds, lengths;
			lBounds = new int[]{lb};
			lengths = new int[]{length};

			System.Array newArray = System.Array.CreateInstance(t, lengths, lBounds);
			// For example, [a,b,c] with index 1 and values [x,y] yields [a,x,y,b,c].
			System.Array.Copy(array, lb, newArray, lb, index-lb);
			System.Array.Copy(values, 0, newArray, index, values.Length);
			System.Array.Copy(array, index, newArray, index+values.Length, array.Length-(index-lb));
			return newArray;
		}
	}
}
