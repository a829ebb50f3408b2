// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Pocket PC's soft keyboard. This machine
// has a real keyboard, so showing the panel only records that it was asked for.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : System.ComponentModel.Component
    {
        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
    }
}
