/*
 * Carries a match position and the matched byte pattern to event handlers; both are set once by
 * the constructor and only readable afterwards.
 */
using System;

namespace MivoTix.Algorithms
{
    public sealed class PatternMatchEventArgs : System.EventArgs
    {
        public int Position
        {
            get { return _position; }
        }

        public byte[] Pattern
        {
            get { return _pattern; }
        }

        public PatternMatchEventArgs(int position , byte[] pattern)
        {
            _position = position;
            // The array reference is kept as given, so later changes to it by the caller show
            // through Pattern.
            _pattern = pattern;
        }

        private int _position;
        private byte[] _pattern;
    }
}
