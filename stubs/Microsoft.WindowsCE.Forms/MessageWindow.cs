// Stand-in for Microsoft.WindowsCE.Forms (the .NET Compact Framework's MessageWindow and
// Message): a window handle that native code posts messages to through coredll's PostMessage.
// Each MessageWindow drains its messages from the coredll stand-in's queue on its own thread's
// message loop and hands each to WndProc.
using System;
using System.Runtime.InteropServices;
using System.Threading;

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
        const int WM_QUIT = 0x0012;

        [StructLayout(LayoutKind.Sequential)]
        struct MSG
        {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public int x, y;
        }

        [DllImport("coredll.dll")]
        static extern int GetMessage(out MSG msg, IntPtr hwnd, int min, int max);

        [DllImport("coredll.dll")]
        static extern int PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        private static int lastHandle;
        private readonly IntPtr hwnd;

        public MessageWindow()
        {
            hwnd = new IntPtr(Interlocked.Increment(ref lastHandle));
            Thread loop = new Thread(MessageLoop) { IsBackground = true, Name = "MessageWindow" };
            loop.Start();
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        void MessageLoop()
        {
            MSG msg;
            int got;
            while ((got = GetMessage(out msg, hwnd, 0, 0)) != 0)
            {
                if (got < 0)
                    continue;
                Message m = new Message { HWnd = msg.hwnd, Msg = msg.message, WParam = msg.wParam, LParam = msg.lParam };
                WndProc(ref m);
            }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public virtual void Dispose()
        {
            PostMessage(hwnd, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
