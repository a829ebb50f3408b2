/*
 * Event data carrying a single message string, returned by ToString, describing a value a setter
 * rejected.
 */
using System;

using Jalsavex.IDBlue;

namespace Jalsavex.Manager.Data
{
    public class IllegalValueEventArgs : EventArgs
    {            
        private string m_msg = string.Empty;

        public IllegalValueEventArgs(string msg)
        {
            m_msg = msg;
        }

        public override string ToString()
        {
            return m_msg;
        }
    }
}
