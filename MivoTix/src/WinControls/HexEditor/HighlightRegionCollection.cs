/*
 * Keeps HighlightRegion objects ordered by start inside a CollectionBase and repaints the owning
 * HexEdit after each change. The insert and replace hooks sort the inner list, which keeps the
 * binary searches in Contains and Nearest valid. OnValidate rejects any value whose type is not
 * exactly HighlightRegion.
 */
using System;
using System.Collections.Generic;

namespace MivoTix.WinControls.HexEditor
{
    public sealed class HighlightRegionCollection : System.Collections.CollectionBase
    {
        #region Constructor
        internal HighlightRegionCollection(HexEdit owner)
        {
            control = owner;
        }
        #endregion


        #region Methods
        public int Add(HighlightRegion region)
        {
            return List.Add(region);
        }

        public void Remove(HighlightRegion region)
        {
            // Matches by Equals, so this removes the first region sharing the given start;
            // CollectionBase throws ArgumentException when none matches.
            List.Remove(region);
        }

        public new void Clear()
        {
            List.Clear();
            // No clear hook is overridden here, so the repaint is triggered directly.
            control.Invalidate();
        }

        public bool Contains(HighlightRegion value)
        {
            // Depends on the sorted order and finds any region with the same start, following
            // HighlightRegion.CompareTo.
            return (InnerList.BinarySearch(value) >= 0);
        }

        public int IndexOf(HighlightRegion value)
        {
            return (List.IndexOf(value));
        }

        /// <summary>
        /// Returns the index of the region starting exactly at position, else of the last one
        /// starting before it. Example: starts 10, 30 and 50 with position 35 give the complement
        /// of 2, which becomes 2 and then 1, the region at 30. A position before every start, or an
        /// empty list, gives 0.
        /// </summary>
        public int Nearest(int position)
        {
            int index = InnerList.BinarySearch(position);

            if (index >= 0)
                return index;

            index = ~index;

            if (index > 0)
                index--;

            return index;
        }
        #endregion


        #region Indexer
        public HighlightRegion this[int index]
        {
            get { return ((HighlightRegion)List[index]); }
            set { List[index] = value; }
        }
        #endregion


        protected override void OnInsertComplete(Int32 index, Object value)
        {
            // The index that Add returns is taken before this sort runs, so it may no longer point
            // at the new region.
            InnerList.Sort();
            control.Invalidate();
        }


        protected override void OnRemoveComplete(int index, object value)
        {
            control.Invalidate();
        }


        protected override void OnSetComplete(Int32 index, Object oldValue, Object newValue)
        {
            InnerList.Sort();
            control.Invalidate();
        }


        protected override void OnValidate(Object value)
        {
            // Determine whether the value is an instance of Type.
            if (value.GetType() != typeof(HighlightRegion))
                throw new ArgumentException("value must be of type HighlightRegion.", "value");
        }


        #region Private vars
        HexEdit control;
        #endregion
    }
}
