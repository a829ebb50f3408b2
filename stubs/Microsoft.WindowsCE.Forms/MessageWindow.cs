// Stand-in for Microsoft.WindowsCE.Forms (the .NET Compact Framework's MessageWindow and
// Message): a window handle that native code posts messages to, delivered to WndProc.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;
    }

    public class MessageWindow : IDisposable
    {
        private static int lastHandle;
        private readonly IntPtr hwnd;

        public MessageWindow()
        {
            hwnd = new IntPtr(System.Threading.Interlocked.Increment(ref lastHandle));
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
