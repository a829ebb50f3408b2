using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MivoTix.WinControls
{
	/// <remarks>
	///		The SystemCaret class is a representation of the Win32 caret in the .NET
	///		framework. The caret indicates which part of a control accepts user
	///		input via the mouse or keyboard. Thus, it should normally be focused
	///		on a single location in the UI.
	/// </remarks>
	internal sealed class SystemCaret : IDisposable 
	{
		// This machine (Mono) has no user32 caret calls, so they stand here with the Win32 names and
		// signatures over the caret Mono's own windowing driver (XplatUI) draws and blinks for its
		// text boxes. As in Win32, the thread has one caret, owned by the window that created it.
		private static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		private static IntPtr caretOwner;

		private static object XplatUI(string name, params object[] args)
		{
			return xplatUI.InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.GetProperty |
				BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, null, args);
		}

		// Obtains the current caret blink time, in milliseconds.
		public static int GetCaretBlinkTime()
		{
			return (int) XplatUI("CaretBlinkTime");
		}

		// Sets the caret blink time to the specified number of milliseconds: the driver's is fixed.
		public static bool SetCaretBlinkTime(int uMSeconds)
		{
			return false;
		}

		// Creates a new shape for the system caret and assigns ownership of the caret to the specified window.
		public static bool CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int nHeight)
		{
			DestroyCaret();
			XplatUI("CreateCaret", hWnd, nWidth, nHeight);
			caretOwner = hWnd;
			return true;
		}

		// Destroys the caret’s current shape, frees the caret from the window, and removes the caret from the screen.
		public static bool DestroyCaret()
		{
			if (caretOwner == IntPtr.Zero)
				return false;
			XplatUI("DestroyCaret", caretOwner);
			caretOwner = IntPtr.Zero;
			return true;
		}

		// Moves the caret to the specified coordinates.
		public static bool SetCaretPos(int X, int Y)
		{
			if (caretOwner == IntPtr.Zero)
				return false;
			XplatUI("SetCaretPos", caretOwner, X, Y);
			return true;
		}

		// Makes the caret visible on the display at the caret’s current position. When the caret becomes visible, it begins flashing automatically.
		public static bool ShowCaret(IntPtr hWnd)
		{
			if (hWnd != caretOwner)
				return false;
			XplatUI("CaretVisible", hWnd, true);
			return true;
		}

		// Removes the caret from the screen. Hiding a caret does not destroy its current shape or invalidate the insertion point.
		public static bool HideCaret(IntPtr hWnd)
		{
			if (hWnd != caretOwner)
				return false;
			XplatUI("CaretVisible", hWnd, false);
			return true;
		}

		// Deletes a logical pen, brush, font, bitmap, region, or palette, freeing all system resources associated with the object. 
		// After the object is deleted, the specified handle is no longer valid.
		// Under Mono the HBITMAP from GetHbitmap is a GDI+ bitmap.
		[DllImport("gdiplus.dll")]
		private static extern int GdipDisposeImage(IntPtr image);
		public static bool DeleteObject(IntPtr hObject)
		{
			return GdipDisposeImage(hObject) == 0;
		}

		/// <summary>
		/// control becomes null after Dispose, and the members that check it then throw
		/// ObjectDisposedException.
		/// </summary>
		private Control		control;
		private Bitmap		bitmap;
		/// <summary>
		/// This is a GDI handle from GetHbitmap. It is owned here and freed only through
		/// DeleteNativeBitmapHandle.
		/// </summary>
		private IntPtr		bitmapHandle;
		private Size		size;
		private	int			blinkTime;
		private Point		position;
		/// <summary>
		/// Mirrors the result of the last ShowCaret or HideCaret call.
		/// </summary>
		private bool		showing;

		/// <remarks>
		///		The SystemCaret default constructor is private because the class must be
		///		used with a Control to work properly.
		/// </remarks>
		private SystemCaret() 
		{
		}

		/// <remarks>
		///		Constructor. Creates a SystemCaret with the specified size.
		/// </remarks>
		/// <param name="control">The Control that this caret is attached to.</param>
		/// <param name="size">The width and height of the SystemCaret.</param>
		public SystemCaret(Control control, System.Drawing.Size size) 
		{
			this.size		= size;
			this.position	= Point.Empty;

			// The native caret exists only while the control has focus. Win32 gives one caret per
			// thread, so it is created on GotFocus and destroyed on LostFocus.
			Initialize(control);
		}


		/// <remarks>
		///		Constructor. Creates a SystemCaret with the specified position and size.
		/// </remarks>
		/// <param name="control">The Control that this caret is attached to.</param>
		/// <param name="size">The width and height of the SystemCaret.</param>
		/// <param name="position">The (X, Y) position of the SystemCaret, relative to it's parent.</param>
		public SystemCaret(Control control, System.Drawing.Size size, System.Drawing.Point position) 
		{
			this.size		= size;
			this.position	= position;

			Initialize(control);
		}

		/// <remarks>
		///		Constructor. Creates a SystemCaret from the specified bitmap.
		/// </remarks>
		/// <param name="control">The Control that this caret is attached to.</param>
		/// <param name="bitmap">A monochrome bitmap to use as the SystemCaret.</param>
		public SystemCaret(Control control, Bitmap bitmap) 
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");

			// The caret takes ownership of the bitmap, and Dispose disposes it.
			this.bitmap		= bitmap;
			this.size		= bitmap.Size;
			this.position	= Point.Empty;

			Initialize(control);
		}

		/// <remarks>
		///		SystemCaret destructor.
		/// </remarks>
		~SystemCaret() 
		{
			// Treat dispose as an implicit non-managed-resource dispose.
			Dispose(false);
		}

		#region Properties

		/// <summary>
		///		Gets the owning control for this SystemCaret.
		/// </summary>
		/// <value>System.Windows.Forms.Control</value>
		public Control Control 
		{
			get { return control; }
		}

		/// <summary>
		///		Gets or sets the size of this SystemCaret.
		/// </summary>
		/// <value>System.Drawing.Size</value>
		public Size Size 
		{
			get { return this.size; }
			set 
			{ 
				this.size = value;
				// Rebuilds the native caret at once while the control is focused; otherwise
				// GotFocus creates it with the new size. After
				// Dispose this throws ObjectDisposedException.
				if (this.control == null || this.control.Focused)
					CreateCaret();
			}
		}

		/// <summary>
		///		Gets or sets the position of this caret. The position is a coordinate
		///		relative to the parent control.
		/// </summary>
		/// <value>System.Drawing.Point</value>
		public Point Position 
		{
			get { return this.position; }
			set 
			{ 
				this.position = value;

				// Assume the caret is always visible.
				SystemCaret.SetCaretPos(this.position.X, this.position.Y);
			}
		}

		/// <summary>
		///		Gets or sets the time (in milliseconds) between each flash.
		/// </summary>
		/// <value>System.Int32</value>
		public int BlinkTime 
		{
			get 
			{ 
				// The blink time is a system-wide setting, so the getter rereads it each time. A
				// successful set changes it for every application.
				this.blinkTime = SystemCaret.GetCaretBlinkTime(); 
				return this.blinkTime;
			}
			set 
			{
				if (SystemCaret.SetCaretBlinkTime(value))
					blinkTime = value;
			}
		}

		/// <summary>
		///		Gets or sets a value indicating whether the caret is visible.
		/// </summary>
		/// <value>System.Boolean</value>
		/// <exception cref="System.ObjectDisposedException">The SystemCaret object has
		/// has been unintialized while trying to set the value.</exception>
		public bool Visible 
		{
			get { return this.showing; }
			set 
			{
				if (control == null)
					throw new ObjectDisposedException("Caret");

				if (value) 
					this.showing = SystemCaret.ShowCaret(control.Handle);

				else
					this.showing = !SystemCaret.HideCaret(control.Handle);
			}
		}

		/// <remarks>
		///		The bitmap to use as the caret. The bitmap should be two-colors, black
		///		and white. A brush of the control's background color will first
		///		be drawn on the display. Then the caret will be drawn using the
		///		system's built-in XOR effect.
		/// </remarks>
		/// <value>The bitmap to use as the caret.</value>
		/// <exception cref="System.ObjectDisposedException">The SystemCaret object has
		/// has been unintialized while trying to set the value.</exception>
		public Bitmap Bitmap 
		{
			get { return this.bitmap; }
			set 
			{
				this.bitmap = value;

				// May create a new underlying caret.
				CreateCaret();
			}
		}

		#endregion

		/// <summary>
		///		Causes the caret to appear visible.
		/// </summary>
		public void Show() 
		{
			Visible = true;
		}

		/// <summary>
		///		Hides the caret.
		/// </summary>
		public void Hide() 
		{
			Visible = false;
		}

		/// <summary>
		///		Performs application-defined tasks associated with freeing,
		///		releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// A second call throws ObjectDisposedException, because control is already null.
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		#region Private Dispose

		/// <summary>
		///		Performs application-defined tasks associated with freeing, 
		///		releasing, or resetting unmanaged resources.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">The SystemCaret object has
		/// already been disposed so it cannot be disposed again.</exception>
		private void Dispose(bool disposing) 
		{
			// Serialises an explicit Dispose with a finalizer run.
			lock (this) 
			{
				// Managed objects are touched only on the explicit path. The finalizer path
				// releases only the native bitmap handle, because other managed objects may
				// already be finalized.
				if (disposing) 
				{
					if (control == null)
						throw new ObjectDisposedException("Caret");

					// When the control is unfocused, LostFocus has already destroyed the caret, so
					// it is destroyed here only while the control is focused.
					if (control.Focused) 
						DestroyInternalCaret();
				
					// Remove the event handlers.
					this.Control.GotFocus -= new EventHandler(this.GotFocusHandler);
					// Unhooking the handlers stops later focus changes from calling into a
					// disposed caret and lets the control drop its reference to this object.
					this.Control.LostFocus -= new EventHandler(this.LostFocusHandler);


					// Explicitly free all managed resources.
					if (this.bitmap != null) 
					{
						this.bitmap.Dispose();
						this.bitmap = null;
					}

					this.control = null;
				}

				// Explicitly free all non-managed resources.
				DeleteNativeBitmapHandle();
			}
		}

		#endregion

		#region Private Methods


		/// <remarks>
		///		Initializes the SystemCaret object.
		/// </remarks>
		/// <param name="control">The Control that this caret is attached to.</param>
		private void Initialize(Control control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			// Init state.
			this.control = control;

			// Wire up event handlers.
			this.Control.GotFocus += new System.EventHandler(this.GotFocusHandler);
			this.Control.LostFocus += new System.EventHandler(this.LostFocusHandler);

			// If Control is already focused, activate the caret.
			if (this.control.Focused) 
				CreateCaret();
		}

		/// <remarks>
		///		Wrapper for Win32 CreateCaret().
		/// </remarks>
		private void CreateCaret() 
		{
			if (this.control == null)
				throw new ObjectDisposedException("Caret");

			// Deleting the previous handle first keeps repeated CreateCaret calls from leaking GDI
			// handles.
			DeleteNativeBitmapHandle();

			// With no bitmap, bitmapHandle stays zero and Win32 draws a solid block of the given
			// size.
			if (this.bitmap != null)
				this.bitmapHandle = this.bitmap.GetHbitmap();

			// This assigns the caret to this window and replaces any caret the thread held, so the
			// stored position and visibility are reapplied only when creation succeeds.
			if (SystemCaret.CreateCaret(this.control.Handle, this.bitmapHandle, this.size.Width, this.size.Height)) 
			{
				SystemCaret.SetCaretPos(this.position.X, this.position.Y);

				Show();
			}
		}

		/// <remarks>
		///		Wrapper for Win32 DestroyCaret().
		/// </remarks>
		private void DestroyInternalCaret() 
		{
			// Hiding first keeps showing in step before the caret is destroyed.
			Hide();
			SystemCaret.DestroyCaret();
		}

		/// <remarks>
		///		Wrapper for Win32 DeleteObject().
		/// </remarks>
		private void DeleteNativeBitmapHandle() 
		{
			if (this.bitmapHandle != IntPtr.Zero) 
			{
				SystemCaret.DeleteObject(this.bitmapHandle);
				// Zeroing the handle makes a second call a no-op.
				this.bitmapHandle = IntPtr.Zero;
			}
		}


		#region Event Handlers

		/// <remarks>
		///		Handler for the Control.GotFocus event.
		/// </remarks>
		/// <param name="sender">The Control object that triggered the event.</param>
		/// <param name="e">EventArgs.</param>
		private void GotFocusHandler(Object sender, EventArgs e) 
		{
			CreateCaret();
		}

		/// <remarks>
		///		Handler for the Control.LostFocus event.
		/// </remarks>
		private void LostFocusHandler(Object sender, EventArgs e) 
		{
			DestroyInternalCaret();
		}

		#endregion

		#endregion
	}
}
