/*
 * Receives window messages identified by registered names and turns each one into a call to an
 * overridable hook. The constructor registers eleven names through
 * BaracodaAccess.RegisterWindowMessage and stores the ids in readonly fields. WndProc compares
 * each incoming message against those ids in turn, calls the matching hook, then passes the
 * message to the base class. Subclasses override the empty virtual hooks to react to stack,
 * inquiry, connection and barcode events.
 */
using System;
using Microsoft.WindowsCE.Forms;

namespace CyraRio
{
    /// <summary>
    /// MessageWindow is the Compact Framework window whose Hwnd can be handed to native code as a
    /// message target.
    /// </summary>
    public class BaracodaWindow : MessageWindow
    {
        // ---------- Variables -----------------

        private readonly uint WM_STACK_UP,
            WM_STACK_RELOADED,
            WM_STACK_ERROR,
            WM_STACK_UNLOADED,
            WM_STACK_DOWN,
            WM_INQUIRY_STARTED,
            WM_INQUIRY_COMPLETE,
            WM_DEVICE_CONNECTED,
            WM_DEVICE_CONNECTING,
            WM_DEVICE_DISCONNECTED,
            WM_NEW_BARCODE;

        // ---------- Constructor ---------------

        public BaracodaWindow()
        {
            // RegisterWindowMessage returns the same id for the same string in every process, so
            // these ids match whatever a sender registers under these names.
            WM_STACK_UP = BaracodaAccess.RegisterWindowMessage("BM_STACK_UP");
            WM_STACK_RELOADED = BaracodaAccess.RegisterWindowMessage("BM_STACK_RELOADED");
            WM_STACK_ERROR = BaracodaAccess.RegisterWindowMessage("BM_STACK_ERROR");
            WM_STACK_UNLOADED = BaracodaAccess.RegisterWindowMessage("BM_STACK_UNLOADED");
            WM_STACK_DOWN = BaracodaAccess.RegisterWindowMessage("BM_STACK_DOWN");

        WM_INQUIRY_STARTED = BaracodaAccess.RegisterWindowMessage("BM_INQUIRY_STARTED");
            WM_INQUIRY_COMPLETE = BaracodaAccess.RegisterWindowMessage("BM_INQUIRY_COMPLETE");

            WM_DEVICE_CONNECTED = BaracodaAccess.RegisterWindowMessage("BM_DEVICE_CONNECTED");
            WM_DEVICE_CONNECTING = BaracodaAccess.RegisterWindowMessage("BM_DEVICE_CONNECTING");
            WM_DEVICE_DISCONNECTED = BaracodaAccess.RegisterWindowMessage("BM_DEVICE_DISCONNECTED");

            WM_NEW_BARCODE = BaracodaAccess.RegisterWindowMessage("BM_NEW_BARCODE");
        }

        // ---------- WM_Messages ---------------

        protected override void WndProc(ref Message msg)
        {
            // msg.Msg is an int and the fields are uint, so each comparison widens both to long.
            // Registered ids lie between 0xC000 and 0xFFFF, so an id of 0xC005 equals Msg 49157 as
            // expected.
            if (msg.Msg == this.WM_STACK_UP)
            {
                this.StackOK();
                base.WndProc(ref msg);
                return;
            }
            if (msg.Msg == this.WM_STACK_RELOADED)
            {
                this.StackReloaded();
                base.WndProc(ref msg);
                return;
            }
            if (msg.Msg == this.WM_STACK_ERROR)
            {
                this.StackError();
                base.WndProc(ref msg);
                return;
            }
            // Unloaded and down are not told apart from error: all three messages end in
            // StackError.
            if (msg.Msg == this.WM_STACK_UNLOADED)
            {
                this.StackError();
                base.WndProc(ref msg);
                return;
            }
            if (msg.Msg == this.WM_STACK_DOWN)
            {
                this.StackError();
                base.WndProc(ref msg);
                return;
            }

            if (msg.Msg == this.WM_INQUIRY_STARTED)
            {
                this.InquiryStarted();
                base.WndProc(ref msg);
                return;
            }
            if (msg.Msg == this.WM_INQUIRY_COMPLETE)
            {
                this.InquiryComplete();
                base.WndProc(ref msg);
                return;
            }

            if (msg.Msg == this.WM_DEVICE_CONNECTED)
            {
                this.DeviceConnected();
                base.WndProc(ref msg);
                return;
            }
            if (msg.Msg == this.WM_DEVICE_CONNECTING)
            {
                this.DeviceConnecting();
                base.WndProc(ref msg);
                return;
            }
            if (msg.Msg == this.WM_DEVICE_DISCONNECTED)
            {
                this.DeviceDisconnected();
                base.WndProc(ref msg);
                return;
            }
            // This is the last check; a message matching no id falls through and reaches neither a
            // hook nor base.WndProc.
            if (msg.Msg == this.WM_NEW_BARCODE)
            {
                // Only this hook receives message data, the WParam, passed on unchanged.
                this.NewBarcode(msg.WParam);
                base.WndProc(ref msg);
                return;
            }
        }

        // ---------- Virtual methods ------------

        public virtual void StackOK() { }
        public virtual void StackReloaded() { }
        public virtual void StackError() { }

        public virtual void InquiryStarted() { }
        public virtual void InquiryComplete() { }

        public virtual void DeviceConnected() { }
        public virtual void DeviceConnecting() { }
        public virtual void DeviceDisconnected() { }

        /// <summary>
        /// length carries the message's WParam exactly as received.
        /// </summary>
        public virtual void NewBarcode(IntPtr length) { }
    }
}
