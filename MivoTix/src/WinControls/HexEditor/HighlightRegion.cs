/*
 * Describes a colored span, given by a start and a length with an optional description, that
 * orders and compares by its start alone. CompareTo accepts either another region or a bare int
 * position, which lets a sorted list of regions be binary-searched by position. Equality also
 * looks only at Start, while the hash code mixes Start and Length.
 */
using System;
using System.Drawing;

namespace MivoTix.WinControls.HexEditor
{
    public class HighlightRegion : IComparable
    {
        //---------- constructors ------------//
        
        
        public HighlightRegion(int start, int length, Color color)
        {
            // The short form stores an empty description, never null.
            Initialize(start, length, color, "");
        }

        public HighlightRegion(int start, int length, Color color, string description)
        {
            Initialize(start, length, color, description);
        }



        //-------------- methods -------------//


        private void Initialize(int start, int length, Color color, string description)
        {
            this.start = start;
            this.length = length;
            this.color = color;
            this.description = description;
        }

        #region IComparable Members
        public int CompareTo(object obj)
        {
            // Example: a region starting at 40 compared with the int 25 gives a positive result,
            // so it sorts after position 25; anything other than an int or a region throws.
            if (obj is int)
                return Start.CompareTo((int)obj);
            else if (obj is HighlightRegion)
                return Start.CompareTo(((HighlightRegion)obj).Start);
            else
                throw new ArgumentException("object is not a HighlightRegion");
        }

        /// <summary>
        /// Returns true if obj is a region that has the same start as
        /// this
        /// </summary>
        public override bool Equals(object obj)
        {
            // Color, length and description are ignored, so List.IndexOf and List.Remove in the
            // collection match a region by its start only.
            if (obj is HighlightRegion)
            {
                HighlightRegion o = (HighlightRegion)obj;

                if (Start.Equals(o.Start))
                    return true;
            }
            return false;
        }


        public override int GetHashCode()
        {
	        // Example: start 16 and length 4 give 16 ^ 4 = 20.
	        return Start.GetHashCode() ^ Length.GetHashCode();
        }
        #endregion


        #region Accessor Methods
        int start;
        int length;
        string description;
        Color color;

        public int Start
        {
            get { return start; }
            // Changing Start on a region already in a HighlightRegionCollection does not re-sort
            // it; only inserts and replacements there trigger a sort.
            set { start = value; }
        }
        public int Length
        {
            get { return length; }
            set { length = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        #endregion
    }
}
