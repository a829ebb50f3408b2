using System;
using System.Collections;

namespace MivoTix.WinControls.HexEditor
{
	/// <summary>
	/// Summary description for BookmarkCollection.
	/// </summary>
	public class BookmarkCollection : CollectionBase
	{
		private HexEdit hex;

		public int this[int index]
		{
			get
			{
				return (int)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		#region Internal

		internal BookmarkCollection(HexEdit hex)
		{
			this.hex = hex;
		}

		#endregion

		#region Public

		/// <summary>
		/// A duplicate is not added, and its current index is returned. For a new position, the
		/// returned index is the one List.Add reported before OnInsertComplete re-sorted.
		/// </summary>
		public int Add(int position)
		{
			// First check whether this bookmark already exists
			int index = List.IndexOf(position);

			if(index == -1)
			{
				index = List.Add(position);
			}
			
			return index;
		}

		public void Remove(int position)
		{
			List.Remove(position);
		}

		public void Clear()
		{
			// List.Clear raises OnClear and not OnRemoveComplete, so the repaint has to be
			// requested here.
			List.Clear();

			hex.Invalidate();
		}

		public bool Contains(int value)
		{
			// If value is not of type Int32, this will return false.
			return (InnerList.BinarySearch(value) >= 0);
		}

		public int IndexOf(int value)
		{
			return List.IndexOf(value);
		}

		public int BinarySearch(int value)
		{
			return InnerList.BinarySearch(value);
		}

		public void Toggle(int position)
		{
			// If we already have the bookmark, remove it,
			// otherwise add the value.

			if(List.Contains(position))
				List.Remove(position);
			else
				List.Add(position);
		}

		/// <summary>
		/// Returns the first bookmark after position, or -1. With bookmarks {10, 20}: 5 gives 10,
		/// 15 gives 20, 10 gives 20, 20 gives 20 (the last one returns itself) and 25 gives -1.
		/// </summary>
		public int GetNext(int position)
		{
			// BinarySearch requires the array be sorted.

			if(Count == 0) 
				return -1;

			int index = InnerList.BinarySearch(position);

			if(index < 0) // The position was not found
			{
				// The complement of a negative BinarySearch result is the index of the first
				// larger element.
				index = ~index;

				// Bookmarks don't go this far
				if(index == Count && position > ((int)List[index-1])) 
					return -1;
				
			}
			else
			{
				// Don't want to go past the end
				if(index <= Count - 2) 
					index++;
			}
			
			return ((int)List[index]);
		}

		/// <summary>
		/// With bookmarks {10, 20}: 25 gives 20, 15 gives 10, 20 gives 10, 10 gives 10 (the first
		/// one returns itself) and 5 gives -1.
		/// </summary>
		public int GetPrevious(int position)
		{
			if(Count == 0) 
				return -1;

			int index = InnerList.BinarySearch(position);

			if(index < 0)
				index = ~index;

			// Bookmarks don't go this far back
			if(index == 0 && position < ((int)List[index]))
				return -1;

			if(index > 0)
				index--;

			return ((int)List[index]);
		}
		
		#endregion
		
		/// <summary>
		/// Sorting after every insert keeps the list ascending, and Contains, BinarySearch, GetNext
		/// and GetPrevious rely on that order.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			// Sort it automatically after each insert.
			InnerList.Sort();

			// Make sure the change is reflected.
			hex.Invalidate();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			hex.Invalidate();
		}

		/// <summary>
		/// Replacing a value through the indexer neither re-sorts nor repaints.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			// Nothing needed to do.
		}

		/// <summary>
		/// Only boxed Int32 values are accepted, so BinarySearch never has to compare mixed types.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if(value.GetType() != typeof(System.Int32))
       		{
				throw new ArgumentException("value must be of type Int32.", "value");
			}
		}
	}
}
