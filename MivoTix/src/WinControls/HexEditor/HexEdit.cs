/*
 * A Windows Forms control that shows a byte array as rows of addresses, hex digits and characters,
 * and lets the user select, type over, paste, search, undo, bookmark and highlight those bytes.
 * Layout is kept in pixel fields that UpdateLayoutSettings recomputes. _columnStart, the index of
 * the first visible byte, follows the vertical scroll bar, and painting, hit testing and caret
 * placement all derive positions from these fields. Edits write into _bytes in place, count each
 * touched index in _modified and push an EditState onto the undo stack. Text, lines and fills are
 * drawn through a small set of static Win32-style routines that keep one device-context state and
 * forward to System.Drawing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using MivoTix.Algorithms;
using MivoTix.WinControls.HexEditor;

namespace MivoTix.WinControls.HexEditor
{
	/// <summary>
	/// Hex editor control.
	/// </summary>
	[Designer(typeof(HexEditDesigner))]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(HexEdit), "HexEditToolBox.bmp")]
	[SuppressUnmanagedCodeSecurity]
	public class HexEdit: Control
	{
		#region gdi32 import

		// This machine (Mono) has no gdi32/user32 text and line calls, so they stand here with the
		// Win32 names and signatures, drawing through System.Drawing on the surface being painted:
		// under Mono the HDC from Graphics.GetHdc is that Graphics and the HFONT from Font.ToHfont
		// is its GDI+ font. Brushes and pens are kept here by handle. The control paints one
		// device context at a time on its UI thread, so the context's state is kept once.
		private static readonly Hashtable _gdiObjects = new Hashtable();
		private static int _lastGdiHandle;
		/// <summary>
		/// Must stay after _gdiObjects, because static initializers run in text order and
		/// AddGdiObject writes into that table. This is the current pen, handle 1, which LineTo
		/// draws with.
		/// </summary>
		private static IntPtr _dcPen = AddGdiObject(new Pen(Color.Black));
		/// <summary>
		/// Current brush, handle 2. FillRect receives its brush directly, so this only records what
		/// SelectObject last chose.
		/// </summary>
		private static IntPtr _dcBrush = AddGdiObject(new SolidBrush(Color.White));
		/// <summary>
		/// Handle of the selected font, or IntPtr.Zero while the default font is in use.
		/// </summary>
		private static IntPtr _dcFont;
		/// <summary>
		/// Font rebuilt from _dcFont and used by TextOut; when it is null, TextOut falls back to
		/// Control.DefaultFont.
		/// </summary>
		private static Font _dcFontObject;
		/// <summary>
		/// Current text color as a COLORREF, read by TextOut for every string.
		/// </summary>
		private static int _dcTextColor;
		/// <summary>
		/// Recorded by SetBkMode only; TextOut in this file draws text without filling behind it.
		/// </summary>
		private static int _dcBkMode = BK_OPAQUE;
		/// <summary>
		/// Pen position shared by MoveToEx and LineTo, as in a Win32 device context.
		/// </summary>
		private static Point _dcPosition;

		/// <summary>
		/// Stores any drawing object under a fresh handle and returns that handle. The table keeps
		/// the object alive until DeleteObject removes it.
		/// </summary>
		private static IntPtr AddGdiObject(object o)
		{
			IntPtr handle = new IntPtr(++_lastGdiHandle);
			_gdiObjects[handle] = o;
			return handle;
		}
		/// <summary>
		/// Unpacks a COLORREF laid out as 0x00BBGGRR: 0x563412 gives R 0x12, G 0x34, B 0x56, the
		/// reverse of RGB below. The top byte is ignored and the result is fully opaque.
		/// </summary>
		private static Color FromColorRef(int colorRef)
		{
			return Color.FromArgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
		}
		/// <summary>
		/// Wraps a solid brush of the given COLORREF in a handle; the caller releases it with
		/// DeleteObject.
		/// </summary>
		private static IntPtr CreateSolidBrush(int p0)
		{
			return AddGdiObject(new SolidBrush(FromColorRef(p0)));
		}
		/// <summary>
		/// Only the width p1 and the color p2 shape the pen. A width of zero or less becomes 1
		/// pixel.
		/// </summary>
		private static IntPtr CreatePen(int p0, int p1, int p2)
		{
			return AddGdiObject(new Pen(FromColorRef(p2), Math.Max(1, p1)));
		}
		/// <summary>
		/// Moves the shared pen position without drawing and hands back the previous position
		/// through p3.
		/// </summary>
		private static bool MoveToEx(IntPtr p0, int p1, int p2, ref Point p3)
		{
			p3 = _dcPosition;
			_dcPosition = new Point(p1, p2);
			return true;
		}
		/// <summary>
		/// Draws from the shared position to (p1, p2) with the selected pen and leaves the position
		/// at the end point, so consecutive calls draw a connected polyline.
		/// </summary>
		private static bool LineTo(IntPtr p0, int p1, int p2)
		{
			using (Graphics g = Graphics.FromHdc(p0))
				g.DrawLine((Pen) _gdiObjects[_dcPen], _dcPosition, new Point(p1, p2));
			_dcPosition = new Point(p1, p2);
			return true;
		}
		/// <summary>
		/// Draws the first p4 characters of p3 in the selected font and text color.
		/// GenericTypographic drops the usual padding, so the text's top-left lands near (p1, p2).
		/// </summary>
		private static bool TextOut(IntPtr p0, int p1, int p2, string p3, int p4)
		{
			using (Graphics g = Graphics.FromHdc(p0))
			using (SolidBrush brush = new SolidBrush(FromColorRef(_dcTextColor)))
				g.DrawString(p3.Substring(0, p4), _dcFontObject ?? Control.DefaultFont, brush, p1, p2, StringFormat.GenericTypographic);
			return true;
		}
		/// <summary>
		/// The only routine in this group that calls into the native gdi32 library.
		/// </summary>
		[DllImport("gdi32.dll", CharSet=CharSet.Auto, CallingConvention=CallingConvention.StdCall)]
		private static extern bool ExtTextOut(IntPtr p0, int p1, int p2, int p3, ref NativeRect p4, string p5, int p6, int[] p7);
		/// <summary>
		/// Records the color TextOut will use and returns the previous one, so callers can restore
		/// it afterwards.
		/// </summary>
		private static int SetTextColor(IntPtr p0, int p1)
		{
			int old = _dcTextColor;
			_dcTextColor = p1;
			return old;
		}
		/// <summary>
		/// Fills with the brush behind p2 directly, without selecting it. The width is Right minus
		/// Left, so Right is one past the last column filled.
		/// </summary>
		private static int FillRect(IntPtr p0, ref NativeRect p1, IntPtr p2)
		{
			using (Graphics g = Graphics.FromHdc(p0))
				g.FillRectangle((Brush) _gdiObjects[p2], p1.Left, p1.Top, p1.GetWidth(), p1.GetHeight());
			return 1;
		}
		/// <summary>
		/// Stores the mode and returns the old one.
		/// </summary>
		private static int SetBkMode(IntPtr p0, int p1)
		{
			int old = _dcBkMode;
			_dcBkMode = p1;
			return old;
		}
		/// <summary>
		/// Decides what p1 names by looking it up in the table. Pens and brushes become the current
		/// pen or brush. Anything else is treated as a font, including handles from Font.ToHfont
		/// that were never added. The previous handle of the same kind is returned so a caller can
		/// select it back.
		/// </summary>
		private static IntPtr SelectObject(IntPtr p0, IntPtr p1)
		{
			IntPtr old;
			object o = _gdiObjects[p1];
			if (o is Pen)
			{
				old = _dcPen;
				_dcPen = p1;
			}
			else if (o is Brush)
			{
				old = _dcBrush;
				_dcBrush = p1;
			}
			else
			{
				// A font: zero is the context's own default font.
				old = _dcFont;
				_dcFont = p1;
				// The rebuilt Font belongs to this state, so the previous one is disposed before
				// it is replaced.
				if (_dcFontObject != null)
					_dcFontObject.Dispose();
				_dcFontObject = p1 == IntPtr.Zero ? null : FontFromHfont(p1);
			}
			return old;
		}
		/// <summary>
		/// Frees and forgets a pen or brush made by CreatePen or CreateSolidBrush. A font handle is
		/// not in the table, so the call returns false and leaves the font alone.
		/// </summary>
		private static bool DeleteObject(IntPtr p0)
		{
			// An HFONT from ToHfont is the Font's own GDI+ font under Mono: the Font frees it.
			IDisposable o = _gdiObjects[p0] as IDisposable;
			if (o == null)
				return false;
			_gdiObjects.Remove(p0);
			o.Dispose();
			return true;
		}

		// Font.FromHfont fails under this Mono, so the font is rebuilt from the GDI+ font's family,
		// size, style and unit.
		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFamily(IntPtr font, out IntPtr family);
		[DllImport("gdiplus.dll", CharSet=CharSet.Unicode)]
		private static extern int GdipGetFamilyName(IntPtr family, StringBuilder name, int language);
		[DllImport("gdiplus.dll")]
		private static extern int GdipDeleteFontFamily(IntPtr family);
		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFontSize(IntPtr font, out float size);
		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFontStyle(IntPtr font, out int style);
		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFontUnit(IntPtr font, out int unit);

		/// <summary>
		/// Reads the family name, size, style and unit from the GDI+ font behind the handle and
		/// builds an equivalent managed Font. The family object is released as soon as its name has
		/// been read.
		/// </summary>
		private static Font FontFromHfont(IntPtr hFont)
		{
			IntPtr family;
			float size;
			int style, unit;
			StringBuilder name = new StringBuilder(32);
			GdipGetFamily(hFont, out family);
			GdipGetFamilyName(family, name, 0);
			GdipDeleteFontFamily(family);
			GdipGetFontSize(hFont, out size);
			GdipGetFontStyle(hFont, out style);
			GdipGetFontUnit(hFont, out unit);
			return new Font(name.ToString(), size, (FontStyle) style, (GraphicsUnit) unit);
		}

		/// <summary>
		/// Packs red, green and blue into a COLORREF with red in the low byte: RGB(255, 128, 0)
		/// gives 0x0080FF.
		/// </summary>
		private int RGB(byte r, byte g, byte b)
		{
			return r | (g<<8) | (b<<16);
		}
		#endregion
		
		#region Constants
		/// <summary>
		/// Win32 pen style numbers. CreatePen receives PS_SOLID, but it draws solid lines whatever
		/// the style.
		/// </summary>
		private const int PS_SOLID            = 0;
        private const int PS_DASH             = 1;
        private const int PS_DOT              = 2;
        private const int PS_DASHDOT          = 3;
        private const int PS_DASHDOTDOT       = 4;
        private const int PS_NULL             = 5;
        private const int PS_INSIDEFRAME      = 6;
        private const int PS_USERSTYLE        = 7;
        private const int PS_ALTERNATE        = 8;
        private const int PS_STYLE_MASK       = 15;
		/// <summary>
		/// Background modes passed to SetBkMode.
		/// </summary>
		private const int BK_TRANSPARENT      = 1;
		private const int BK_OPAQUE           = 2;
		/// <summary>
		/// Width, in characters, of the blank between the hex area and the character area (see
		/// UpdateLayoutSettings).
		/// </summary>
		private const int BORDER_GAP          = 2;
		/// <summary>
		/// Window message numbers; WndProc compares against WM_CAPTURECHANGED.
		/// </summary>
		private const int WM_CAPTURECHANGED   = 0x0215;
		private const int WM_KEYDOWN          = 0x0100;
		private const int WM_KEYUP            = 0x0101;
		private const int WM_CHAR             = 0x0102;
		private const int WM_PAINT            = 0x000F;
		private const float STROKE_THICK      = 1.0f; // in pixels
		private const float SELECTED_THICK    = 2.0f; // in pixels
		/// <summary>
		/// Initial undo capacity, also shown as the default for UndoBufferSize.
		/// </summary>
		private const int UNDO_BUFFER_DEFAULT_SIZE = 512;
		/// <summary>
		/// Hex digits shown per byte; PositionToPoint uses it as a byte's width in characters.
		/// </summary>
		private const int HEX_DIGITS_PER_BYTE = 2;
		/// <summary>
		/// Sample texts that match the demo data built at design time.
		/// </summary>
		private const string MODIFIED_BYTES_TEXT = "Modified bytes";
		private const string HIGHLIGHT_REGION_TEXT = "<< Highlight Region >> Highlight Region ";
		#endregion

		#region Fields
		// Components
		private SolidBrush _AlternateBrush;
		/// <summary>
		/// The color property setters rebuild these brushes, and the paint methods read the brushes
		/// rather than the Color fields.
		/// </summary>
		private SolidBrush _BackBrush;
		private SolidBrush _InactiveBackBrush;
		private SolidBrush _InactiveForeBrush;
		private SolidBrush _ModifiedBrush;
		private SolidBrush _LeftBarBrush;
		private SolidBrush _HighlightBrush;
		private SolidBrush _HighlightRegionBrush;
		private SolidBrush _HighlightForeBrush;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Edit history. TypeChar and ReplaceSelectedBytes push EditState records, and Undo and
		/// Redo replay them.
		/// </summary>
		private UndoStack _undoBuffer;
		/// <summary>
		/// Maps a byte index to its count of outstanding edits. A byte is drawn in the modified
		/// color while its index is a key, and Track removes keys whose count falls to zero.
		/// </summary>
		private Hashtable _modified;
		private BookmarkShape _bookmarkShape;
		/// <summary>
		/// Drawn in place of a shape when BookmarkShape is Image.
		/// </summary>
		private Image _bookmarkImage;
		private bool _showGroupLines;
		private DashStyle _groupLinesDashStyle;
		/// <summary>
		/// Used only when GroupLinesDashStyle is Custom; if it is null, the lines are drawn solid
		/// instead.
		/// </summary>
		private float[] _groupLinesDashPattern;
		private HighlightRegionMode _highlightRegionMode;
		/// <summary>
		/// Loaded from the embedded RightArrow.cur resource and shown while the pointer is over the
		/// left bar. _lastCursor holds the cursor it replaced.
		/// </summary>
		private Cursor _verticalScrollCursor;
		private Cursor _lastCursor;
		private Color _alternateColor;
		private Color _backColor;
		private Color _bookmarkColor;
		private Color _defaultHighlightRegionColor;
		private Color _foreColor;
		private Color _highlightForeColor;
		private Color _inactiveBackColor;
		private Color _inactiveForeColor;
		private Color _modifiedColor;
		private Color _addressForeColor;
		private Color _leftBarColor;
		private Color _highlightBackColor;
		private SolidBrush _AddressBrush;
		private SolidBrush _ForeBrush;
		private Pen _SelectionPen;
		private AddressFormat _addressFormat;
		// User parameters
		private long _addressBase;
		private bool _showAddress;
		private bool _showHex;
		private bool _showAscii;
		private bool _enableCaret;
		private bool _allowDelete;
		private bool _autoScroll;
		private bool _hideSelection;
		/// <summary>
		/// Integer value of ByteFormat, used as the number of bytes per display group. The hex area
		/// puts a blank after each group.
		/// </summary>
		private int _maxCharToDisplayPerByteValue;
		private ByteFormat _byteFormat;
		private byte[] _bytes;
		/// <summary>
		/// Index of the first byte on the top visible line: the vertical scroll value times
		/// _bytesPerLine.
		/// </summary>
		private int _columnStart;
		/// <summary>
		/// Index of the byte under the caret. SetCaretPos updates it only when a caret exists.
		/// </summary>
		private int _caretPosition;
		/// <summary>
		/// Which hex digit of the caret byte the next keystroke replaces: 0 for the high digit, 1
		/// for the low digit.
		/// </summary>
		private int _charOffset;
		/// <summary>
		/// Line height and average character width in pixels, set by ComputeCharSize. Both start at
		/// 1 until a font is measured.
		/// </summary>
		private float _charHeight;
		private float _charWidth;
		/// <summary>
		/// Number of groups per line; multiplied by the group size it gives _bytesPerLine.
		/// </summary>
		private int _columns;
		/// <summary>
		/// X of the address column, one character right of the left bar.
		/// </summary>
		private float _addressX;
		/// <summary>
		/// X where the hex area starts; the Xf fields hold the widths of the hex and character
		/// areas.
		/// </summary>
		private float _dataHexX;
		private float _dataHexXf;
		private float _dataAsciiX;
		private float _dataAsciiXf;
		/// <summary>
		/// Blank pixels above the first line; every y coordinate is offset by it.
		/// </summary>
		private float _topMargin;
		/// <summary>
		/// Bytes on one line: _columns times the group size.
		/// </summary>
		private int _bytesPerLine;
		/// <summary>
		/// Set on any left-button press that lands on a byte, and cleared on button up or capture
		/// loss. While it is set, mouse moves extend the selection.
		/// </summary>
		private bool _mouseDownLeftBar;
		/// <summary>
		/// Byte index and pixel point where the drag began. The point lets small pointer jitter be
		/// ignored.
		/// </summary>
		private int _mouseDownIndex;
		private Point _mouseDownPosition;
		private int _leftBarWidth;
		/// <summary>
		/// Area the caret works in. PointToPosition rewrites it as a side effect of every hit test.
		/// </summary>
		private EditArea _dataType;
		private SystemCaret _caret;
		// Instance fields
		private int _selectionStart;
		/// <summary>
		/// Selection length in bytes from _selectionStart. _selectionEnd is their sum and is
		/// exclusive.
		/// </summary>
		private int _selectionLength;
		private int _selectionEnd;
		// Selection indices for multi-columns selection
		private int _selectionColStart;
		/// <summary>
		/// Column within a line just past the last selected column. A value of 0 is stored as
		/// _bytesPerLine so that it stays above _selectionColStart.
		/// </summary>
		private int _selectionColEnd;
		private HexEditScrollBars _scrollBars;
		private ColumnMode _columnMode;
		/// <summary>
		/// Flags naming the shortcut keys the key handlers act on.
		/// </summary>
		private HexEditShortcuts _dispatchVKeys;
		private SelectionMode _selectionMode;
		// Scrollbars
		private VScrollBar _vScrollBar;
		/// <summary>
		/// Child scroll bars counted in characters: the vertical value is a line number and the
		/// horizontal value is a character column.
		/// </summary>
		private HScrollBar _hScrollBar;
		// Search fields
		private SearchAlgorithm _defaultPatternSearchAlgorithm;
		// Markers
		private BookmarkCollection _bookmarks;
		/// <summary>
		/// Drawing walks these from Nearest(_columnStart) and stops at the first region that starts
		/// after the view, so it relies on regions being ordered by start.
		/// </summary>
		private HighlightRegionCollection _highlightRegions;
		#endregion

		#region Struct
		/// <summary>
		/// Which part of a line a point or the caret refers to; None marks the left bar.
		/// </summary>
		private enum EditArea
		{
			None = 0,
			Hex = 1,
			Ascii = 2
		}
		
		/// <summary>
		/// Integer pair that NativeRect uses for its location.
		/// </summary>
		private struct GridPoint
		{
			public int X;
			public int Y;
			public GridPoint(int x, int y)
			{
				X = x;
				Y = y;
			}
			public override string ToString()
			{
				string text1;
				text1 = string.Format("({0},{1})", X, Y);
				return text1;
			}
		}
		/// <summary>
		/// Integer pair that NativeRect uses for its size.
		/// </summary>
		private struct GridSize
		{
			public int Width;
			public int Height;
			public GridSize(int width, int height)
			{
				Width = width;
				Height = height;
			}
			public override string ToString()
			{
				string text1;
				text1 = string.Format("({0},{1})", Width, Height);
				return text1;
			}
		}
		/// <summary>
		/// Laid out like the Win32 RECT, with Right and Bottom one past the last pixel. The draw
		/// methods add 1 to a truncated right edge when filling.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct NativeRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
			public int GetWidth()
			{
				return this.Right - this.Left;
			}
			public int GetHeight()
			{
				return this.Bottom - this.Top;
			}
			public GridPoint GetLocation()
			{
				GridPoint result;
				result = new GridPoint(this.Left, this.Top);
				return result;
			}
			public GridSize Size()
			{
				GridSize result;
				result = new GridSize(this.GetWidth(), this.GetHeight());
				return result;
			}
			public override string ToString()
			{
				string text1;
				text1 = string.Format("{0}x{1}", this.GetLocation(), this.Size());
				return text1;
			}
			
		}
		/// <summary>
		/// LOGFONT-shaped record with a 32-character inline face name.
		/// </summary>
		private struct NativeLogFont
		{
			public const int FaceNameSize = 32;
			public int Height;
			public int Width;
			public int Escapement;
			public int Orientation;
			public int Weight;
			public byte Italic;
			public byte Underline;
			public byte StrikeOut;
			public byte CharSet;
			public byte OutPrecision;
			public byte ClipPrecision;
			public byte Quality;
			public byte PitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
			public string FaceName;
		}
		
		#endregion
		
		#region Properties
		
		#region Overriden
		/// <summary>
		/// The getter reads back the byte under the caret by hit-testing the caret's pixel
		/// position. That also resets _dataType to the area found there, and the getter returns -1
		/// without a caret. The setter moves the caret within the current area and scrolls it into
		/// view.
		/// </summary>
		[Browsable(false)]
		public int CaretPosition
		{
			get
			{
				if (_caret != null)
				{
					Point p = _caret.Position;
					return PointToPosition(p.X, p.Y);
				}
				return -1;
			}
			set
			{
				// Retrieve caret position from mouse
				SetCaretPos(value, _dataType);
				// Auto-scroll until caret position is visible
				AutoScroll();
			}
		}

		/// <summary>
		/// Attaches the HexFontEditor in the designer; the value itself is stored by the base
		/// control.
		/// </summary>
		[Editor(typeof(HexFontEditor), typeof(UITypeEditor))]
		public override Font Font
		{
			get {return base.Font;}
			set {base.Font = value;}
		}
		/// <summary>
		/// When true, the selection is painted only while the control has focus.
		/// </summary>
		[Category("Behavior")]
		[Description("Gets or sets a value indicating whether the selected text in the control remains highlighted when the control loses focus.")]
		[DefaultValue(false)]
		public bool HideSelection
		{
			get {return _hideSelection;}
			set {_hideSelection= value;}
		}
		#endregion

		/// <summary>
		/// Lines selects a running byte range; Columns selects the same column span on every line
		/// of the range.
		/// </summary>
		[Description("Gets or sets a value indicating whether the selected text should be highlighted according to lines or column.")]
		[DefaultValue(SelectionMode.Lines)]
		[Category("Behavior")]
		public SelectionMode SelectMode
		{
			get{return _selectionMode;}
			set
			{
				_selectionMode = value;
				Invalidate();
			}
		}
		/// <summary>
		/// The key handlers check these flags before acting on a shortcut.
		/// </summary>
		[Description("Dispatch shortcuts to the control.")]		
		[Category("Behavior")]
		[DefaultValue(	HexEditShortcuts.Home|
						HexEditShortcuts.End|
						HexEditShortcuts.PageUp|
						HexEditShortcuts.PageDown
						)]
		[Editor(typeof(FlagsEditor), typeof(UITypeEditor))]
		public HexEditShortcuts AutoDispatchShortcuts
		{
			get {return _dispatchVKeys;}
			set {_dispatchVKeys = value;}
		}
		/// <summary>
		/// In Variable mode, UpdateColumns refits the number of groups to the control's width on
		/// every layout pass.
		/// </summary>
		[Description("Specify the mode to use to set the number of visible columns.")]
		[DefaultValue(ColumnMode.Fixed)]
		[Category("Behavior")]
		public ColumnMode ColumnsMode
		{
			get {return _columnMode;}
			set
			{
				_columnMode = value;
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
		}
		/// <summary>
		/// Changing the capacity first empties the history. Negative values throw.
		/// </summary>
		[Description("Gets or sets a value indicating the maximum undo buffer size.")]
		[DefaultValue(512)]
		[Category("Behavior")]
		public int UndoBufferSize
		{
			get{return _undoBuffer.Capacity;}
			set
			{
				if (value < 0)
				{
					string msg = string.Format("'{0}' is not a valid value for 'UndoBufferSize'. 'UndoBufferSize' must be greater or equal to 0.", value);
					throw(new ArgumentException(msg));
				}
				_undoBuffer.Clear();
				_undoBuffer.Capacity = value;
			}
		}
		[Browsable(false)]
		public bool CanUndo
		{
			get{return _undoBuffer.CanUndo;}
		}
		[Browsable(false)]
		public bool CanRedo
		{
			get{return _undoBuffer.CanRedo;}
		}

		[DefaultValue(SearchAlgorithm.KnuthMorrisPratt)]
		[Category("Behavior")]
		[Description("Specify the default algorithm to use when searching for pattern match.")]
		public SearchAlgorithm DefaultPatternSearchAlgorithm
		{
			get{return _defaultPatternSearchAlgorithm;}
			set{_defaultPatternSearchAlgorithm = value;}
		}
		/// <summary>
		/// Value added to the byte index when displaying addresses
		/// </summary>
		[Description("Base address.")]
		[DefaultValue(0L)]
		[Category("HexEdit")]
		public long AddressBase 
		{ 
			get{return _addressBase;}
			set
			{
				if (value < 0)
				{
					string msg = string.Format("'{0}' is not a valid value for 'AddressBase'. 'AddressBase' must be greater or equal to 0.", value);
					throw(new ArgumentException(msg));
				}
				_addressBase= value;
				UpdateLayoutSettings();
			}
		}
		/// <summary>
		/// Digits printed per address, zero padded. Values from 4 to 22 are allowed, and anything
		/// else throws.
		/// </summary>
		private int _addressSize;
		[DefaultValue(8)]
		[Description("Set or get the number of digits used to display the address.")]
		[Category("HexEdit")]
		public int AddressSize
		{
			get{return _addressSize;}
			set
			{
				if (value < 4 || value > 22)
				{
					string msg = string.Format("'{0}' is not a valid value for 'AddressSize'. 'AddressSize' must be between 4 and 22.", value);
					throw(new ArgumentException(msg));
				}		
				if (value >= 4 && value <= 22)
				{
					_addressSize = value;
					UpdateLayoutSettings();
					UpdateScrollBars();
				}
			}
		}
		/// <summary>
		/// Hex or Decimal; any other value prints as hex.
		/// </summary>
		[DefaultValue(AddressFormat.Hex)]
		[Description("Display Address format.")]
		[Category("HexEdit")]
		public AddressFormat AddressFormat 
		{ 
			get{return _addressFormat;}
			set
			{
				_addressFormat = value;
				Invalidate();
			}
		}
		/// <summary>
		/// Counts groups per line, not bytes. UpdateColumns overwrites it in Variable mode.
		/// </summary>
		[Description("Number of columns to display.")]
		[DefaultValue(16)]
		[Category("HexEdit")]
		public int Columns
		{
			get{return _columns;}
			set 
			{
				if (value <= 0)
				{
					string msg = string.Format("'{0}' is not a valid value for 'Columns'. 'Columns' must be greater than 0.", value);
					throw(new ArgumentException(msg));
				}
				_columns = value;
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
		}
		/// <summary>
		/// Its integer value sets the group size, so a change redoes the layout and the scroll
		/// ranges.
		/// </summary>
		[Category("HexEdit")]
		[DefaultValue(ByteFormat.Byte)]
		[Description("Set get the byte format used to display data.")]
		public ByteFormat ByteFormat
		{
			get{return _byteFormat;}
			set
			{
				_byteFormat= value; 
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
		}
		/// <summary>
		/// Turning it on creates the system caret and turning it off destroys it. Without a caret,
		/// typing and caret moves through SetCaretPos do nothing.
		/// </summary>
		[Description("Get or sets a value indicating if the caret is visible.")]
		[DefaultValue(true)]
		[Category("HexEdit")]		
		public bool EnableCaret 
		{ 
			get {return _enableCaret;}
			set
			{
				if (value && _caret == null)
					CreateCaret();
				else if (!value && _caret != null)
					DestroyCaret();
				_enableCaret = value;
				UpdateLayoutSettings();
			}
		}
		[Category("HexEdit")]
		[Description("ShowAddress.")]
		[DefaultValue(true)]
		public bool ShowAddress
		{
			get{return _showAddress;}
			set
			{
				_showAddress = value;
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
		}
		[Description("Show the hex values for the data.")]
		[DefaultValue(true)]
		[Category("HexEdit")]
		public bool ShowHex
		{
			get{return _showHex;}
			set
			{
				_showHex = value;
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
		}
		[DefaultValue(true)]
		[Category("HexEdit")]
		[Description("Show the ASCII code bytes representation.")]
		public bool ShowAscii
		{
			get {return _showAscii;}
			set
			{
				_showAscii = value;
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
		}
		/// <summary>
		/// Every other group is drawn in this color, but only when it differs from ForeColor.
		/// </summary>
		[DefaultValue(typeof(Color), "ControlText")]
		[Description("The alternate color use to display text columns.")]
		[Category("Appearance")]
		public Color AlternateColor 
		{ 
			get{return _alternateColor;}
			set
			{
				_alternateColor = value; 
				_AlternateBrush = new SolidBrush(_alternateColor);
				Invalidate();
			}
		}
		[Description("The color use to display text address.")]
		[DefaultValue(typeof(Color), "ControlText")]
		[Category("Appearance")]
		public Color AddressForeColor
		{
			get{return _addressForeColor;}
			set 
			{
				_addressForeColor = value; 
				_AddressBrush = new SolidBrush(_addressForeColor);
				Invalidate();
			}			
		}
		/// <summary>
		/// The new shape appears on the next repaint of the left bar.
		/// </summary>
		[DefaultValue(BookmarkShape.Circle)]
		[Description("The shape used to display bookmarks.")]
		[Category("Appearance")]		
		public BookmarkShape BookmarkShape
		{
			get {return _bookmarkShape;}
			set
			{
				_bookmarkShape = value;
				Size ls = new Size(ClientRectangle.Height, _leftBarWidth);
				Rectangle lr = new Rectangle(ClientRectangle.Location, ls);
				Invalidate();
			}
		}
		/// <summary>
		/// Used when BookmarkShape is Image; if it is null, no bookmarks are drawn. Setting it does
		/// not request a repaint.
		/// </summary>
		[Description("The image used to display bookmarks.")]
		[Category("Appearance")]		
		public Image BookmarkImage
		{
			get{return _bookmarkImage;}
			set
			{
				_bookmarkImage = value;
			}
		}
		/// <summary>
		/// Bytes whose index has an outstanding edit in _modified are drawn in this color.
		/// </summary>
		[DefaultValue(typeof(Color), "Red")]
		[Category("Appearance")]
		[Description("Color used to show modified byte values.")]
		public Color ModifiedColor 
		{ 
			get {return _modifiedColor;}
			set
			{
				_modifiedColor = value; 
				_ModifiedBrush = new SolidBrush(_modifiedColor);
				Invalidate();
			}
		}
		[Description("Default Highlight region background color.")]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "SkyBlue")]
		public Color DefaultHighlightRegionColor
		{
			get{return _defaultHighlightRegionColor;}
			set 
			{
				_defaultHighlightRegionColor = value; 
				_HighlightRegionBrush = new SolidBrush(_defaultHighlightRegionColor);
				Invalidate();
			}
		}
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Control")]
		[Description("Left bar editor color.")]
		public Color LeftBarColor
		{
			get{ return _leftBarColor;}
			set 
			{
				_leftBarColor = value;
				_LeftBarBrush = new SolidBrush(_leftBarColor);
				Invalidate();
			}
		}
		[DefaultValue(typeof(Color), "Sienna")]
		[Category("Appearance")]
		[Description("Bookmark color.")]
		public Color BookmarkColor
		{
			get{return _bookmarkColor;}
			set 
			{
				_bookmarkColor = value;
				Invalidate();
			}
		}
		[Description("Show lines between group of bytes.")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowGroupLines
		{
			get{return _showGroupLines;}
			set 
			{
				_showGroupLines = value;
				Invalidate();
			}
		}
		[Category("Appearance")]
		[Description("Custom group lines dash style.")]
		[DefaultValue(DashStyle.Solid)]
		public DashStyle GroupLinesDashStyle
		{
			get{return _groupLinesDashStyle;}
			set 
			{
				_groupLinesDashStyle= value; 
				Invalidate();
			}
		}	
		[Browsable(false)]
		public float[] GroupLinesDashPattern
		{
			get{return _groupLinesDashPattern;}
			set
			{
				_groupLinesDashPattern = value;
				Invalidate();
			}
		}	
		/// <summary>
		/// Width in pixels of the bookmark bar at the left; clicking and dragging there picks bytes
		/// by line.
		/// </summary>
		[Description("Left bar width.")]
		[DefaultValue(15)]
		[Category("Layout")]
		public int LeftBarWidth
		{
			get{return _leftBarWidth;}
			set
			{
				if (value < 0)
				{
					string msg = string.Format("'{0}' is not a valid value for 'LeftBarWidth'. 'LeftBarWidth' must be greater or equal to 0.", value);
					throw(new ArgumentException(msg));
				}
				_leftBarWidth = value;
				UpdateLayoutSettings();
			}
		}
		/// <summary>
		/// Chooses whether region outlines go in the hex area, the character area, both or neither.
		/// </summary>
		[Description("Get or sets a value indicating where to draw the highlight regions.")]
		[DefaultValue(HighlightRegionMode.Both)]
		[Category("Appearance")]
		public HighlightRegionMode HighlightRegion
		{
			get{return _highlightRegionMode;}
			set{_highlightRegionMode = value; Invalidate();}
		}
		/// <summary>
		/// The color is kept in a field as well as on the base control; DrawGroupLines darkens this
		/// field for its lines.
		/// </summary>
		public override Color BackColor 
		{ 
			get{return _backColor;}
			set 
			{
				_backColor = value;
				base.BackColor = _backColor; 
				Invalidate();
			}
		}
		/// <summary>
		/// Also rebuilds the 2-pixel selection pen, which underlines the byte mirrored from the
		/// caret in the other area.
		/// </summary>
		public override Color ForeColor
		{ 
			get{ return _foreColor;}
			set 
			{
				_foreColor = value;
				_ForeBrush = new SolidBrush(_foreColor); 
				_SelectionPen = new Pen(_foreColor, SELECTED_THICK); 
				base.ForeColor = value; Invalidate(); 
			}
		}
		/// <summary>
		/// Fills the whole control, and the left bar, while the control is disabled.
		/// </summary>
		[Category("Appearance")]
		[Description("The background color use to display text when the control is disabled.")]
		[DefaultValue(typeof(Color), "Gray")]		
		public Color InactiveBackColor 
		{
			get{return _inactiveBackColor;}
			set 
			{
				_inactiveBackColor = value;
				_InactiveBackBrush = new SolidBrush(_inactiveBackColor);
				Invalidate();
			}
		}
		[Category("Appearance")]
		[Description("The foreground color use to display text when the control is disabled.")]
		[DefaultValue(typeof(Color), "LightGray")]		
		public Color InactiveForeColor
		{
			get{return _inactiveForeColor;}
			set 
			{
				_inactiveForeColor= value; 
				_InactiveForeBrush = new SolidBrush(_inactiveForeColor);
				Invalidate();
			}
		}
		[DefaultValue(typeof(Color), "Highlight")]
		[Category("Appearance")]
		[Description("The color used to display selected background text.")]
		public Color HighlightBackColor
		{
			get{return _highlightBackColor;}
			set			
			{
				_highlightBackColor = value; 
				_HighlightBrush = new SolidBrush(_highlightBackColor);
				Invalidate();
			}
		}
		[DefaultValue(typeof(Color), "HighlightText")]
		[Category("Appearance")]
		[Description("The color used to display selected text.")]
		public Color HighlightForeColor
		{
			get{return _highlightForeColor;}
			set 
			{
				_highlightForeColor = value; 
				_HighlightForeBrush = new SolidBrush(_highlightForeColor);
				Invalidate();
			}
		}
		/// <summary>
		/// The Forced values keep a bar shown even when everything fits; see UpdateScrollBars.
		/// </summary>
		[Category("Appearance")]
		[Description("Defines the behavior of the scroll bars of the control.")]
		[DefaultValue(HexEditScrollBars.Both)]
		public HexEditScrollBars ScrollBars
		{
			get{return _scrollBars;}
			set 
			{
				_scrollBars = value; 
				UpdateScrollBars();
				Invalidate();
			}
		}
		/// <summary>
		/// When true, a scroll bar is hidden if the content already fits in its direction.
		/// </summary>
		[Category("Layout")]
		[DefaultValue(true)]
		[Description("Set get autoscroll mode.")]
		public bool Autoscroll
		{
			get{return _autoScroll;}
			set{_autoScroll = value;}
		}
		/// <summary>
		/// Setting it replaces the data and resets edits, undo history, bookmarks, regions and the
		/// selection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] Bytes
		{
			get {return _bytes;}
			set 
			{
				SetBytes(value);
			}
		}
		[Browsable(false)]
		public int SelectionStart
		{
			get {return _selectionStart;}
		}
		/// <summary>
		/// In Columns mode the count is the column width times the number of lines the range
		/// covers, rounded up. With 16 bytes per line, a raw length of 20 and columns 2 to 6: r is
		/// 4, rows is (16 + 20) / 16 = 2, and the result is 4 * 2 = 8.
		/// </summary>
		[Browsable(false)]
		public int SelectionLength
		{
			get
			{			
				if (SelectionMode.Columns == _selectionMode)
				{					
					// Number of displayed columns
					int cols = Math.Max(0, _selectionColEnd-_selectionColStart);
					int r = _selectionLength%_bytesPerLine;
					int rows = (((0 == r) ? 0 : _bytesPerLine) + _selectionLength)/ _bytesPerLine;
					return cols * rows;
				}
				return _selectionLength;
			}
		}
		[Browsable(false)]
		public HighlightRegionCollection HighlightRegions
		{
			get {return _highlightRegions;}
		}
		[Browsable(false)]
		public BookmarkCollection Bookmarks
		{
			get {return _bookmarks;}
		}
		
		#endregion
		
		#region Methods
		/// <summary>
		/// Reads the whole file into a new array and hands it to SetBytes, which drops all edit
		/// state. The stream is closed even if reading throws; a failure to open propagates before
		/// the try.
		/// </summary>
		public void LoadFile(string path)
		{
			FileStream fs = null;
			fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			try
			{
				byte[] bytes = new byte[fs.Length];
				fs.Read(bytes, 0, (int) fs.Length);
				SetBytes(bytes);
			}
			finally
			{
				fs.Close();
			}
		}
		/// <summary>
		/// Writes the current bytes over the file, then forgets modified marks and undo history.
		/// Edits made before a save therefore cannot be undone.
		/// </summary>
		public void SaveFile(string path)
		{
			FileStream fs = null;
			fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			try
			{
				fs.Write(Bytes, 0, Bytes.Length);
				_modified.Clear();
				_undoBuffer.Clear();
			}
			finally
			{
				fs.Close();
			}
		}
		/// <summary>
		/// Replaces the data and resets every piece of state tied to byte positions, since old
		/// indices would point into different data. It then remakes the caret and recomputes layout
		/// and scroll ranges.
		/// </summary>
		private void SetBytes(byte[] bytes)
		{
			_modified.Clear();
			_undoBuffer.Clear();
			_bookmarks.Clear();
			_highlightRegions.Clear();
			_bytes= bytes;
			// SetSelection also recomputes the column fields from the current line width.
			SetSelection(0, 0);
			CreateCaret();
			UpdateLayoutSettings();
			UpdateScrollBars();
		}
		/// <summary>
		/// Insert values in the byte array
		/// </summary>
		/// <param name="values">Bytes values</param>
		/// <param name="position">Insert position</param>
		private void Insert(byte[] values, int position)
		{
			// Grows the array, and each inserted index is marked modified once.
			_bytes = (byte[]) ArrayUtils.Insert(_bytes, position, values);
			Track(position, values.Length, 1);
			// Recorded undo positions would no longer line up after an insert, so the history is
			// dropped.
			_undoBuffer.Clear();
			Invalidate();
			UpdateScrollBars();
		}
		/// <summary>
		/// Copies the selection as plain, unformatted text from the caret's area.
		/// </summary>
		public void Copy()
		{
			Clipboard.SetDataObject(GetSelectedText(false));
		}
		public void Copy(bool formatted)
		{
			Clipboard.SetDataObject(GetSelectedText(formatted));
		}
		/// <summary>
		/// Raw byte[] data is preferred. Otherwise a string is read as hex digits by GetBytes, so
		/// "0A FF" pastes two bytes. Either way only the selected bytes are overwritten, up to the
		/// selection length.
		/// </summary>
		public void Paste()
		{
			IDataObject idata = Clipboard.GetDataObject();
			if (idata == null) return;
			if (idata.GetDataPresent(typeof(byte[])) == true)
			{
				byte[] buffer = (byte[]) idata.GetData(typeof(byte[]));
				ReplaceSelectedBytes(buffer);
			}
			else if (idata.GetDataPresent(typeof(string)) == true)
			{
				byte[] buffer = GetBytes((string) idata.GetData(typeof(string)));
				ReplaceSelectedBytes(buffer);
			}
		}
		
		/// <summary>
		/// Text is encoded as is. A byte[] is first turned into its hex text, so bytes {0x41} paste
		/// as the encoded characters "41", two bytes under ASCII.
		/// </summary>
		public void Paste(Encoding encode)
		{
			IDataObject idata = Clipboard.GetDataObject();
			if (idata == null) return;
			if (idata.GetDataPresent(DataFormats.Text) == true)
			{
				string s = idata.GetData(DataFormats.Text).ToString();
				byte[] buffer = encode.GetBytes(s);
				ReplaceSelectedBytes(buffer);
			}
			else if (idata.GetDataPresent( typeof(byte[])) == true )
			{
				byte[] buffer = (byte[]) idata.GetData( typeof(byte[]));
				string s = byte2string(buffer);
				buffer = encode.GetBytes(s);
				ReplaceSelectedBytes(buffer);
			}
		}
		
		/// <summary>
		/// Searches for the ASCII bytes of the pattern, starting at start.
		/// </summary>
		public int Find(string pattern, int start)
		{
			Encoding enc = Encoding.ASCII;
			return Find(pattern, start, enc);
		}
		public int Find(string pattern, int start, Encoding enc)
		{
			byte[] currPattern = enc.GetBytes(pattern);
			return Find(currPattern, start);
		}
		/// <summary>
		/// Find a pattern in the bytes array using specified pattern matching algorithm
		/// </summary>
		/// <param name="pattern"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		public int Find(byte[] pattern, int start)
		{
			if (_bytes == null)
			{
				return -1;
			}
			// The configured algorithm looks for the first match at or after start.
			FastPatternSearch search = new FastPatternSearch(_bytes, start, pattern, _defaultPatternSearchAlgorithm);
			int currLocation = search.FindFirst();

			// A match also moves the caret to its first byte, is selected and is scrolled into
			// view. With no match the view is left unchanged.
			if (currLocation != -1)
			{
				// Set the caret and selection
				SetCaretPos(currLocation, _dataType);
				SetSelection(currLocation, pattern.Length);
				// Scroll to visible caret
				AutoScroll();
			}
			return currLocation;
		}
		public int[] FindAll(string pattern, int start, Encoding enc)
		{
			byte[] bytes= enc.GetBytes(pattern);
			return FindAll(bytes, start);
		}
		/// <summary>
		/// Collects every match from start onward without moving the caret or the selection; an
		/// empty array means there was no match.
		/// </summary>
		public int[] FindAll(byte[] pattern, int start)
		{
			ArrayList locations = new ArrayList();
			if (_bytes != null)
			{
				FastPatternSearch search = new FastPatternSearch(_bytes, start, pattern, _defaultPatternSearchAlgorithm);
				int currLocation = search.FindFirst();
				while (currLocation != -1)
				{
					locations.Add(currLocation);
					currLocation = search.MoveNext();
				}
			}
			return (int[]) locations.ToArray(typeof(int));
		}
	
		/// <summary>
		/// Brute force search
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="start"></param>
		/// <param name="length"></param>
		/// <param name="pattern"></param>
		/// <param name="search_length"></param>
		/// <returns></returns>
		private int Find(byte[] bytes, int start, int length, byte[] pattern, int search_length)
		{
			// Last index where a match may begin; a negative value means the pattern cannot fit.
			int max = length - search_length + 1;
			if (max < 0)
			{
				return -1;
			}
			// An empty pattern matches at start.
			if (search_length <= 0)
			{
				return start;
			}
			else
			{
				
				// Search for first char in searchstring
				byte c = pattern[0];
				// Checks the first byte before comparing the rest. For pattern {1,2} in bytes
				// {0,1,2}, i stops at 1, k reaches 2 and 1 is returned.
				for (int i=start; i<=max; i++)
				{
					if (bytes[i] == c)
					{
						// Search rest of string
						int k; 
						for (k=1; k<search_length && bytes[i+k]==pattern[k]; k++)
						{
						}
						if (k == search_length)
						{
							return i;
						}							
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Search matching the first character and then the rest of the pattern
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="pattern"></param>
		/// <returns></returns>
		private int Find(byte[] bytes, int start, int length, byte[] pattern, int search_start, int search_length, int Start)
		{
			// Start is an offset inside the window that begins at start and holds length bytes.
			// Past the window only an empty pattern matches, at offset length.
			if (Start >= length)
			{
				if (search_length != 0)
					return -1;
				return length;
			}
			if (Start < 0)
				Start = 0;
			
			// An empty pattern matches at the clamped start offset.
			if (search_length == 0)		
				return Start;
			
			/*
			 * Get first char to match
			 */
			byte first_char = pattern[search_start+0];
			/*
			 * Searching loop
			 */
			int src = start+Start;
			// Last absolute index where a full match can still begin.
			int endHaystack = start+(length-search_length);
		
			for(;;)
			{
				/* Advance to first match of first character. */
				while (src <= endHaystack && bytes[src] != first_char) 
					src++;

				/* Check if no match */
				if (src > endHaystack)
					return -1;
			
				/* Compare the rest of the pattern */
				int p = src+1;
				// q is one past the last byte to compare, so the search_length - 1 bytes after the
				// first are checked. For pattern "AB" at src 1, only bytes[2] is compared with
				// 'B'.
				int q = p + search_length - 1;
				int s = search_start+1;
				bool mismatch = false;
				while (p < q)
				{
					if (bytes[p++] != pattern[s++])
					{
						/* Failed - try again. */
						src++;
						mismatch = true;
						break;
					}
				}
				if (!mismatch)
					break;
			}
			// The result is relative to start, not an absolute index.
			return src-start;
		}
		
		/// <summary>
		/// Stores the range and derives its column span within a line. With 16 bytes per line,
		/// start 3 and length 29: end is 32, the column start is 3, and the column end is 32 % 16 =
		/// 0, which becomes 16 so a range ending at a line boundary covers the last column. Only
		/// repaints; the caret stays where it is.
		/// </summary>
		public void SetSelection(int start, int length)
		{
			_selectionStart = start;
			_selectionLength = length;
			_selectionEnd = _selectionStart + _selectionLength;
			_selectionColStart = _selectionStart % _bytesPerLine;
			_selectionColEnd = _selectionEnd % _bytesPerLine;
			if (0 == _selectionColEnd)
			{
				_selectionColEnd = _bytesPerLine;
			}
			Invalidate();
		}
		/// <summary>
		/// Drops every modified mark so all bytes draw in their normal color again; the undo
		/// history is kept.
		/// </summary>
		public void ClearModified()
		{
			_modified.Clear();
			Invalidate();
		}
		/// <summary>
		/// Writes the old bytes back and passes -1 to Track. Each byte's modified count falls, and
		/// bytes whose every edit is undone lose the modified color.
		/// </summary>
		public void Undo()
		{
			EditState einfo = _undoBuffer.Undo();
			if (einfo != null)
			{
				UndoRedoAction(einfo.OldBytes, einfo.SelectMode, einfo.Position, einfo.OldBytes.Length, einfo.Columns, -1); 
				// Repaints the lines at the old caret before the caret moves, then repaints the
				// lines at the edit once the caret is placed.
				UpdateDisplay(_caretPosition, einfo.OldBytes.Length);
				// Set caret to position
				SetCaretPos(einfo.Position, _dataType);
				AutoScroll();
				UpdateDisplay(einfo.Position, einfo.OldBytes.Length);
			}
		}
		/// <summary>
		/// Replays the new bytes with +1, restoring the modified counts that Undo took away.
		/// </summary>
		public void Redo()
		{
			EditState einfo = _undoBuffer.Redo();
			if (einfo != null)
			{
				UndoRedoAction(einfo.NewBytes, einfo.SelectMode, einfo.Position, einfo.NewBytes.Length, einfo.Columns, 1); 
				UpdateDisplay(_caretPosition, einfo.NewBytes.Length);
				// Move Caret
				SetCaretPos(einfo.Position, _dataType);
				AutoScroll();
				UpdateDisplay(einfo.Position, einfo.NewBytes.Length);
			}
		}
		/// <summary>
		/// Only the history is emptied; modified marks stay.
		/// </summary>
		public void ClearUndoBuffer()
		{
			_undoBuffer.Clear();
		}
		/// <summary>
		/// Replaces current _bytes with the content of buffer
		/// </summary>
		/// <param name="buffer"></param>
		private int UndoRedoAction(byte[] buffer, SelectionMode selectMode, int start, int length, int columns, int modifiedAction)
		{
			// Returns the index just past the last byte written, which callers use as the new
			// caret position. Nothing is written when either length is zero.
			int location = start;
			// Never writes more than length bytes, even if the buffer is longer.
			int bufferLength = Math.Min(buffer.Length, length);
			if (bufferLength <= 0)
			{
				return location;
			}
			// In column mode the buffer holds rows of columns bytes packed together, and each row
			// goes to the next line at the same column. With columns 4, bufferLength 10, 16 bytes
			// per line and start 2, the rows land at 2..5, 18..21 and 34..35, and 36 is returned.
			if (SelectionMode.Columns == selectMode)
			{
				int newLength = 0;
				int lineCount = 0;
				while (newLength < bufferLength)
				{
					int blockSize = Math.Min(columns, bufferLength-newLength);
					Array.Copy(buffer, lineCount*columns, _bytes, lineCount*_bytesPerLine+start, blockSize);
					// Mark as modified
					Track(lineCount*_bytesPerLine+start, blockSize, modifiedAction);
					location = lineCount*_bytesPerLine+start+blockSize; 
					newLength += columns;
					++lineCount;
				}
			}
			else
			{
				Array.Copy(buffer, 0, _bytes, start, bufferLength);
				// Mark as modified
				Track(start, bufferLength, modifiedAction);
				location = start + bufferLength;
			}
			return location;
		}
		/// <summary>
		/// Track byte modified values
		/// </summary>
		/// <param name="position"></param>
		/// <param name="action"></param>
		private int Track(int position, int action)
		{
			// An index that is not yet tracked is added only for a positive action, so undoing an
			// unmarked byte leaves nothing behind.
			if (!_modified.Contains(position))
			{
				if (action > 0)
					_modified.Add(position, action);
				return action;
			}
			// Counts add up: two edits give 2, one undo leaves 1 with the byte still marked, and a
			// second undo reaches 0 and removes the key.
			int value = (int) _modified[position] + action; 
			if (value <= 0)
			{
				_modified.Remove(position);
				return 0;
			}
			else
			{
				_modified[position] = value;
				return value;
			}
		}
		/// <summary>
		/// Applies the same action to each index from start over length bytes.
		/// </summary>
		private void Track(int start, int length, int action)
		{
			for (int i=start; i<start+length; i++)
			{
				Track(i, action);
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// All state is set up in Initialize; InitializeComponent is empty.
		/// </summary>
		public HexEdit()
		{
			InitializeComponent();
			Initialize();
		}
		/// <summary>
		/// Most fields are set directly rather than through their layout-updating setters. Only
		/// Font and the color properties, whose setters just build brushes and repaint, go through
		/// properties here.
		/// </summary>
		private void Initialize()
		{
			_modified = new Hashtable();
			_undoBuffer = new UndoStack(UNDO_BUFFER_DEFAULT_SIZE);
			_highlightRegions = new HighlightRegionCollection(this);
			_showGroupLines = false;
			_highlightRegionMode = HighlightRegionMode.Both;
			_autoScroll = true;
			_scrollBars = HexEditScrollBars.Both;
			_vScrollBar = new VScrollBar();
			_vScrollBar.Visible = false;
			_vScrollBar.ValueChanged += new EventHandler(OnVScrollChanged);
			_hScrollBar = new HScrollBar();
			_hScrollBar.Visible = false;
			_hScrollBar.ValueChanged += new EventHandler(OnHScrollChanged);
			_caret = null;
			_addressFormat = AddressFormat.Hex;
			_addressSize = 8;
			_addressBase = 0;
			_showAddress = true;
			_showHex = true;
			_showAscii = true;
			_enableCaret = true;
			_allowDelete = false;
			_hideSelection = false;
			_columns = 16;
			_byteFormat = ByteFormat.Byte;
			// Group size taken from the byte format's integer value; _bytesPerLine below depends
			// on it.
			_maxCharToDisplayPerByteValue = Convert.ToInt32(_byteFormat);
			_bytes = new byte[0];
			_columnStart = 0;
			_charHeight = 1;
			_charWidth = 1;
			_addressX = 0.0f;
			_topMargin = 5.0f;
			_bytesPerLine = _columns * _maxCharToDisplayPerByteValue;
			_charOffset = 0;
			_selectionStart = 0;
			_selectionLength = 0;
			_selectionEnd = 0;
			_selectionColStart = 0;
			_selectionColEnd = 0;
			_selectionMode = SelectionMode.Lines;
			
			_dispatchVKeys = 
				HexEditShortcuts.Home | 
				HexEditShortcuts.End |
				HexEditShortcuts.PageUp|
				HexEditShortcuts.PageDown;
			
			_dataType = EditArea.Hex;
			_defaultPatternSearchAlgorithm = SearchAlgorithm.KnuthMorrisPratt;
			
			// A monospaced font, so every character has the same width, which ComputeCharSize and
			// all the x arithmetic assume.
			Font = new Font(FontFamily.GenericMonospace, 9);
			// UserPaint with double buffering: OnPaint draws everything itself into an off-screen
			// buffer.
			SetStyle(	ControlStyles.UserPaint 					| 
						ControlStyles.SupportsTransparentBackColor 	| 
						ControlStyles.AllPaintingInWmPaint 			| 
						ControlStyles.DoubleBuffer, true);			
			
			// Passing the base colors through the overriding setters fills the color fields and
			// builds the brushes the paint code needs.
			BackColor = base.BackColor;
			ForeColor = base.ForeColor;
			InactiveBackColor = Color.Gray;
			InactiveForeColor = Color.LightGray;
			HighlightBackColor = SystemColors.Highlight;
			HighlightForeColor = SystemColors.HighlightText;
			BookmarkColor = Color.Sienna;
			// Must follow ForeColor, since alternate and address text start out in the foreground
			// color.
			AlternateColor = ForeColor;
			ModifiedColor = Color.Red;
			AddressForeColor = ForeColor;
			LeftBarColor = SystemColors.Control;
			DefaultHighlightRegionColor = Color.SkyBlue;
			// Mouse select flag
			_mouseDownLeftBar = false;			
			// Set directly rather than through LeftBarWidth, so no layout pass runs yet.
			_leftBarWidth = 0;
			_leftBarWidth = 15;
			_bookmarkShape = BookmarkShape.Circle;
			System.Type t = typeof(HexEdit);
			// RightArrow.cur is looked up among the assembly's resources, scoped by this type's
			// namespace. The stream is closed once the Cursor is built.
			System.IO.Stream s = t.Module.Assembly.GetManifestResourceStream(t, "RightArrow.cur");
			_verticalScrollCursor = new Cursor(s);
			s.Close();

			_columnMode = ColumnMode.Fixed;
			_bookmarks = new BookmarkCollection(this);
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// Also releases the system caret when disposing.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				DestroyCaret();
			}
			base.Dispose( disposing );
		}
		#endregion
		
		private void InitializeComponent()
		{
		}

		#region Events and Delegate
		/// <summary>
		/// Create controls
		/// </summary>
		/// <returns></returns>
		protected override Control.ControlCollection CreateControlsInstance()
		{
			// At design time the control fills itself with 40 lines of sample data, a selected
			// line, a bookmark, modified bytes and a highlight region, so the designer shows each
			// kind of decoration.
			if (DesignMode)
			{
				_vScrollBar.Enabled = false;
				_hScrollBar.Enabled = false;
				// Demo data
				int length = 40*_bytesPerLine;
				byte[] buffer = new byte[length];
				_bytes = buffer;
				Encoding enc = Encoding.ASCII;
				// Populate Bytes with demo data
				byte[] t = enc.GetBytes("Modified bytes");
				Array.Copy(t, buffer, t.Length);
				int start = 5*_bytesPerLine + (_bytesPerLine/2);
				t = enc.GetBytes("<< Highlight Region >> Highlight Region ");
				Array.Copy(t, 0, buffer, start, t.Length);
				Array.Copy(t, 0, buffer, start+t.Length, t.Length);
				CreateCaret();
				UpdateLayoutSettings();
				UpdateScrollBars();
				SetSelection(3*_bytesPerLine, _bytesPerLine);
				// Clear undo buffer and modified location list
				_modified.Clear();
				_undoBuffer.Clear();			
				// The sample text's bytes are the only ones left marked as modified.
				Track(0, "Modified bytes".Length, 1);
				_bookmarks.Add(_bytesPerLine);
				// One region spanning both copies of the sample text.
				_highlightRegions.Add(
					new HighlightRegion(
					start, 
					2* "<< Highlight Region >> Highlight Region ".Length, 
					_defaultHighlightRegionColor));
			}
			return base.CreateControlsInstance();
		}
		/// <summary>
		/// Controls must be added to avoid painting problem in designer.
		/// </summary>
		protected override void OnCreateControl()
		{
			if (!Controls.Contains(_hScrollBar))
			{
				Controls.Add(_hScrollBar);
			}
			if (!Controls.Contains(_vScrollBar))
			{
				Controls.Add(_vScrollBar);
			}
			base.OnCreateControl();
		}
		
		protected override void WndProc(ref Message m)
		{
			int msg = m.Msg;
			// Mouse capture lost: stop the left bar selection
			if (msg == WM_CAPTURECHANGED && _mouseDownLeftBar)
			{
				_mouseDownLeftBar = false;
			}
			base.WndProc (ref m);
		}
		// Draw the values	
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint (pe);
			// Prepare the Paint
			Graphics g = pe.Graphics;
			IntPtr hDc= IntPtr.Zero;
			// Only draw if there's data
			if (_bytes != null)
			{
				// Paint in the view
				int start   = (int) Math.Max(0, Math.Floor((ClientRectangle.Top - _topMargin) / _charHeight)) * _bytesPerLine + _columnStart;
				// start is the first visible byte: ClientRectangle.Top is 0, so the line term
				// clamps to 0 and start equals _columnStart. end adds the lines that fit, rounded
				// up. With a height of 200, a margin of 5 and 13-pixel lines that is 15 lines,
				// capped at the data length.
				int end = Math.Min(_bytes.Length, 
					start + (int) Math.Max(0, Math.Ceiling((ClientRectangle.Height - _topMargin) / _charHeight)) * _bytesPerLine);
				// The selection shows only when it is non-empty and the control is enabled, and
				// with HideSelection only while the control has focus.
				bool showSelection = _selectionLength > 0 && Enabled && (Focused || !_hideSelection); 

				// Draw Highlight regions
				DrawHighlightRegions(g, hDc, start, end);
				// Everything from here to ReleaseHdc draws through the device-context routines.
				// Region outlines were drawn with the Graphics first, so they lie under the text.
				hDc = g.GetHdc();
				SetBkMode(hDc, BK_TRANSPARENT);	
				// Selects the control's font; the handle returned is the previously selected one,
				// kept to be put back afterwards.
				IntPtr hFont = SelectObject(hDc, Font.ToHfont());
				// Draw
				DrawAddresses(g, hDc, start, end);
				DrawHexValues(g, hDc, start, end, showSelection);
				DrawAsciiValues(g, hDc, start, end, showSelection);
				// Set caret position according to current Caret position
				UpdateCaret();				
				// Cleanup
				hFont = SelectObject(hDc, hFont);
				DeleteObject(hFont);				
				g.ReleaseHdc(hDc);
				// Group lines are drawn with the Graphics after the context is released, so they
				// lie over the text.
				if (_showHex)
				{
					DrawGroupLines(g, hDc, start, end);
				}
			}
			DrawLeftBar(g);
			// bottom gray square
			if (_vScrollBar != null 
				&& _hScrollBar != null 
				&& _vScrollBar.Visible 
				&& _hScrollBar.Visible) 
			{
				// Fills the corner square between the two bars when both are shown.
				g.FillRectangle(new SolidBrush(SystemColors.Control), 
					_hScrollBar.Right, 
					_vScrollBar.Bottom, 
					_vScrollBar.Width,
					_hScrollBar.Height);
			}
		}
		/// <summary>
		/// A disabled control gets the inactive color over its whole client area instead of
		/// BackColor.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (!Enabled)
			{
				pevent.Graphics.FillRectangle(_InactiveBackBrush, ClientRectangle);
				return;
			}
			base.OnPaintBackground (pevent);
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
		}
		/// <summary>
		/// A new size can change the fitted column count in Variable mode and which scroll bars are
		/// needed.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateLayoutSettings();
			UpdateScrollBars();
			base.OnSizeChanged (e);
		}
		/// <summary>
		/// Nothing is measured before the handle exists. Once it does, the character size, caret
		/// size, layout and scroll ranges all follow the new font.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			if (Created)
			{
				ComputeCharSize();
				if (_caret != null)
				{
					DestroyCaret();
					CreateCaret();
				}
				UpdateLayoutSettings();
				UpdateScrollBars();
			}
			base.OnFontChanged (e);
		}
		/// <summary>
		/// Repaints because the selection's visibility and the mirrored caret mark depend on focus.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate();
			base.OnLostFocus (e);
		}
		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
			base.OnGotFocus (e);
		}
		/// <summary>
		/// Arrow keys are delivered to OnKeyDown instead of moving focus to another control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Down
				|| keyData == Keys.Up
				|| keyData == Keys.Left
				|| keyData == Keys.Right)
			{
				return true;
			}
			else
			{
				return base.IsInputKey (keyData);
			}
		}
		/// <summary>
		/// Characters typed without Ctrl go to TypeChar in the caret's area; with no caret they are
		/// left unhandled.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			bool handled = true;
			char c = e.KeyChar;
			// Exact comparison: with Ctrl alone held nothing is typed, but Ctrl together with
			// another modifier still types.
			if (ModifierKeys != Keys.Control)
			{
				if (_caret != null)
				{
					TypeChar(_dataType, c);
				}
				else
				{
					handled = false;
				}
			}
			e.Handled = handled;
			base.OnKeyPress (e);
		}
		
		/// <summary>
		/// Clipboard, bookmark and jump shortcuts act on key release, and each needs its flag in
		/// AutoDispatchShortcuts.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Handled flag
			bool handled = true;
			switch (e.KeyCode)
			{
				// Paste
				case Keys.V:
				{
					if (e.Control && !e.Shift && (_dispatchVKeys & HexEditShortcuts.CtrlV) != 0)
					{
						Paste();
					}
				}
				break;
					// Select next bookmark
				case Keys.N:
				{
					// A break inside a case leaves handled true, so this key still counts as
					// handled and gets the caret refresh below even when it does nothing.
					if (!e.Control || (_dispatchVKeys & HexEditShortcuts.CtrlN) == 0) 
						break;

					// Finds the next bookmark after the caret, or -1. Only _caretPosition changes
					// here; UpdateCaret below moves the caret itself.
					int nextLocation = Bookmarks.GetNext(_caretPosition);
					if (nextLocation == -1) 
						break;
					_caretPosition = nextLocation;
				}
				break;
					// Select previous bookmark
				case Keys.P:
				{
					if (!e.Control || (_dispatchVKeys & HexEditShortcuts.CtrlP) == 0) 
						break;

					// Select previous bookmark
					int previousLocation = Bookmarks.GetPrevious(_caretPosition);
					if (previousLocation == -1) 
						break;
					_caretPosition = previousLocation;
				}
				break;
					/*
					 * Set a highlight region for the current selection
					 */
				case Keys.H:
				{
					if (!e.Control || (_dispatchVKeys & HexEditShortcuts.CtrlH) == 0) 
						break;
					
					// Uses the computed length, so a column selection gives a region of column
					// width times lines bytes from its start.
					int hrlength = SelectionLength;
					if (hrlength > 0)
					{
						HighlightRegions.Add(new HighlightRegion(SelectionStart, hrlength, _defaultHighlightRegionColor));
					}
				}
				break;
					/*
					 * Copy to clipboard
					 */
				case Keys.C:
				{
					if (!e.Control)
					{
						break;
					}
					// Ctrl+Shift+C copies formatted text with group blanks and line breaks; Ctrl+C
					// copies plain text.
					if (e.Shift)
					{
						if ((_dispatchVKeys & HexEditShortcuts.CtrlShiftC) != 0)
						{
							Copy(true);
						}
					}
					else if ((_dispatchVKeys & HexEditShortcuts.CtrlC) != 0)
					{
						Copy();
					}
				}
				break;
					/*
					 * Bookmarks
					 */
				case Keys.B:
				{
					if (!e.Control || (_dispatchVKeys & HexEditShortcuts.CtrlB) == 0) 
						break;
					
					Bookmarks.Toggle(_caretPosition);
				}
				break;
					/*
					 * If Dispatch Home key
					 */
				case Keys.Home:
				{
					if ((_dispatchVKeys & HexEditShortcuts.Home) == 0) 
						break;
					
					_caretPosition = 0;
				}
				break;
				case Keys.End:
				{
					if ((_dispatchVKeys & HexEditShortcuts.End) == 0) 
						break;
					
					// The last byte; on empty data this is -1.
					_caretPosition = _bytes.Length-1;
					
				}
				break;
				case Keys.Delete:
				{
					if (!_allowDelete) 
						break;
				}
				break;
				default:
				{
					handled = false;
					break;
				}
			}			
			// Places the caret at _caretPosition, scrolls to it and repaints.
			if (handled)
			{
				// Update caret 
				UpdateCaret();
				AutoScroll();
				// Update byte values
				Invalidate();
			}
			e.Handled = handled;
			base.OnKeyUp (e);
		}
		/// <summary>
		/// Navigation and undo keys act on key press, so they repeat while a key is held.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			bool handled = true;
			switch (e.KeyCode)
			{
					// Redo
				case Keys.Y:
				{
					if (e.Control && (_dispatchVKeys & HexEditShortcuts.CtrlY) != 0)
					{
						Redo();
					}
				}
				break;
					// Undo
				case Keys.Z:
				{
					if (e.Control && (_dispatchVKeys & HexEditShortcuts.CtrlZ) != 0)
					{
						Undo();
					}
				}
				break;
					/*
					 * If PageUp key
					 */
				case Keys.PageUp:
				{
					if ((_dispatchVKeys & HexEditShortcuts.PageUp) == 0) 
						break;
					
					// A page is the vertical bar's LargeChange, the number of lines that fit. With
					// 20 lines of 16 bytes the caret moves back 320 bytes, clamped at 0.
					_caretPosition -= _bytesPerLine * _vScrollBar.LargeChange;
					// Clip
					_caretPosition = Math.Max(_caretPosition, 0);
				}
				break;
					/*
					 * If PageDown
					 */
				case Keys.PageDown:
				{
					if ((_dispatchVKeys & HexEditShortcuts.PageDown) == 0) 
						break;
					
					_caretPosition += _bytesPerLine * _vScrollBar.LargeChange;
					// Clip
					_caretPosition = Math.Min(_caretPosition, _bytes.Length-1);
				}
				break;
					/*
					 * If left arrow is pressed
					 */
				case Keys.Left:
				{
					// Do not move caret position if already at first position
					if (_caretPosition <= 0) 
						break;
					// Previous position
					_caretPosition -= 1;
				}
				break;
					/*
					 * If right arrow is pressed
					 */
				case Keys.Right:
				{
					// Do not move caret position if already at last position
					if (_caretPosition >= _bytes.Length-1) 
						break;
					// Next position
					_caretPosition += 1;
				}
				break;
					/*
					 * If up arrow is pressed
					 */
				case Keys.Up:
				{
					// Previous column
					_caretPosition -= _bytesPerLine;
					// Clip
					_caretPosition = Math.Max(_caretPosition, 0);					
					// Shift pressed, update selection
					if (e.Shift)
					{
						// Update end position
						int end = _caretPosition - SelectionStart;
						// The selection only grows while the caret is still after its start;
						// moving above the start leaves the selection as it was.
						if (end > 0)
						{
							// Update selection start and length
							SetSelection(SelectionStart, end);
						}
					}
				}
				break;
					/*
					 * If down arrow is pressed
					 */
				case Keys.Down:
				{
					// Next column
					int priorPosition = _caretPosition;
					_caretPosition += _bytesPerLine;
					// Clip
					_caretPosition = Math.Min(_caretPosition, _bytes.Length-1);
					// Shift pressed, update selection
					if (e.Shift)
					{
						// An existing selection keeps its start as the anchor; otherwise the range
						// starts where the caret was before the move.
						int selectionLength = SelectionLength;
						if (selectionLength > 0)
						{
							priorPosition = SelectionStart;
						}
						// Update selection start and length
						SetSelection(priorPosition, (_caretPosition - priorPosition));
					}
				}
				break;
				// Insert is claimed, so it gets the caret refresh, but it changes nothing.
				case Keys.Insert:
					break;
				
				default:
					handled = false;
					break;
			}			
			if (handled)
			{
				// Any navigation restarts hex typing at the high digit of the new byte.
				_charOffset = 0;
				// Update caret
				UpdateCaret();
				AutoScroll();

				// Update byte values
				Invalidate();
			}
			e.Handled = handled;
			base.OnKeyDown (e);
		}

		/// <summary>
		/// A left click focuses the control, collapses the selection onto the byte hit, moves the
		/// caret there and starts a drag.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Focus();
				// A click on the left bar starts a line selection; the caret stays in its area.
				EditArea area = _dataType;
				// PointToPosition records the area clicked. A left-bar hit sets None, which is
				// replaced by the area saved just before, so the caret keeps its area.
				int index = PointToPosition(e.X, e.Y);
				if (_dataType == EditArea.None)
				{
					_dataType = area;
				}
				if (index >= 0 && index < _bytes.Length)
				{
					_charOffset = 0;
					SetSelection(index, 0);
					// Goes through the property, so the caret is also scrolled into view.
					CaretPosition = index;
					_mouseDownIndex = index;
					_mouseDownPosition = new Point(e.X, e.Y);
					_mouseDownLeftBar = true;
				}
			}
			base.OnMouseDown (e);
		}

		/// <summary>
		/// While dragging, the selection runs from the anchor byte to the byte under the pointer,
		/// both included.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_mouseDownLeftBar)
			{
				int index = PointToPosition(e.X, e.Y);
				if (index >= 0)
				{
					// Invert selection
					if (index < _mouseDownIndex)
					{
						// Dragging backwards keeps the anchor in the selection: with anchor 10 and
						// the pointer at 7, bytes 7 through 10 are selected, length 4.
						SetSelection(index, (_mouseDownIndex-index)+1);
					}
					else if (index >= _mouseDownIndex && 
						Math.Sqrt(Math.Pow(e.X - _mouseDownPosition.X, 2) + Math.Pow(e.Y - _mouseDownPosition.Y, 2)) > _charWidth)
					{
						// A forward selection starts only after the pointer has moved more than
						// one character width from the press point, so a click that barely moves
						// keeps an empty selection.
						SetSelection(_mouseDownIndex, index - _mouseDownIndex + 1);
					}
				}
			}
			else if (e.X < _leftBarWidth)
			{
				// Over the left bar the line-select cursor replaces the current one, which is kept
				// so it can be restored when the pointer leaves.
				if (Cursor != _verticalScrollCursor)
				{
					_lastCursor = Cursor;
					Cursor = _verticalScrollCursor;
				}
			}
			else if (Cursor == _verticalScrollCursor && _lastCursor != null)
			{
				Cursor = _lastCursor;
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_mouseDownLeftBar)
			{
				_mouseDownLeftBar = false;
			}
			base.OnMouseUp (e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{		
			// One wheel notch is 120 units, so Delta 120 with 3 scroll lines gives a delta of 3.
			int delta = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
			int visibleLines = (_charHeight > 0) ? Convert.ToInt32(Math.Abs(ClientRectangle.Height/_charHeight)) : 0;
			// Scrolling up lowers the value by delta minus 1: from 10, one notch of 3 lines gives
			// 8. The upper bound is Maximum minus the visible lines plus 1, so the last page stays
			// full.
			_vScrollBar.Value = Math.Max(_vScrollBar.Minimum, 
				Math.Min((_vScrollBar.Value - delta)+1, _vScrollBar.Maximum-visibleLines+1));
			base.OnMouseWheel (e);
		}
		#endregion

		#region Drawing Utilities
		
		#region Private methods
		/// <summary>
		/// Compute font size and update line height
		/// </summary>
		private void ComputeCharSize()
		{
			Graphics g = CreateGraphics();
			string alphabetStr = "ABCDEFGHIKLMNOPQRSTUVWXYZ0123456789";
			StringFormat sf = StringFormat.GenericTypographic;
			sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			// Average width over the sample letters and digits. With a monospaced font that is
			// every character's width, and the typographic format with trailing spaces keeps
			// padding out of the measurement.
			SizeF s = g.MeasureString(alphabetStr, Font, Point.Empty, sf);
			g.Dispose();
			// Line height is the font's own height, not the height of the measured string.
			_charHeight = Font.Height;
			_charWidth  = s.Width / alphabetStr.Length;
		}
		/// <summary>
		/// Visible part of the data area
		/// </summary>
		private Rectangle DisplayRect
		{
			// The client area minus the left bar, the top margin and any visible scroll bar. The
			// caret is shown only inside it, and AutoScroll scrolls until the caret fits in it.
			get
			{
				Rectangle rect = ClientRectangle;
				rect.X += this._leftBarWidth;
				// Displayable width
				rect.Width = rect.Width - (_leftBarWidth + (_vScrollBar.Visible ? _vScrollBar.Width : 0));
				rect.Y += Convert.ToInt32(_topMargin);
				// Displayable height
				rect.Height = rect.Height - 
					(Convert.ToInt32(_topMargin) + (_hScrollBar.Visible ? _hScrollBar.Height : 0));
				return rect;
			}
		}
		/// <summary>
		/// Maps a client point to a byte index and records in _dataType which area was hit; returns
		/// -1 when the point is in no area. The index is not checked against the data length, so
		/// callers compare it with _bytes.Length.
		/// </summary>
		private int PointToPosition(int x, int y)
		{
			int result = -1;
			if (_bytes == null) 
			{
				return result;
			}
			// Convert.ToInt32 rounds a float to the nearest whole number rather than truncating
			// it.
			int l = Convert.ToInt32(y - _topMargin) / Convert.ToInt32(_charHeight);
			float hPos = _hScrollBar.Value * _charWidth;
			float dataHexX = _dataHexX - hPos;
			float dataAsciiX = _dataAsciiX - hPos;
			float dataHexEx = dataHexX + _dataHexXf;
			float dataAsciiEx = dataAsciiX + _dataAsciiXf;
			
			// Left Bar
			if (x < _leftBarWidth)
			{
				// Move mouse to the left bar is a shortcut to select lines
				// from start to end of lines
				_dataType = EditArea.None;
				// In the left bar the result is the first byte of the line under the point.
				result = _columnStart + l * _bytesPerLine;
			}
			else if (_showHex && x >= Convert.ToInt32(dataHexX) && x < Convert.ToInt32(dataHexEx))
			{
				_dataType = EditArea.Hex;
				// The column comes from the fraction of the area's width: with 16 bytes per line,
				// a point 25% of the way across the hex area gives column 4.
				float pos = (x - dataHexX)/(_dataHexXf)*_bytesPerLine;
				int p = Convert.ToInt32(Math.Max(0, Math.Floor(pos)));
				result = _columnStart + (l*_bytesPerLine) + p;
			}
			else if (_showAscii && x >= Convert.ToInt32(dataAsciiX) && x < Convert.ToInt32(dataAsciiEx))
			{
				_dataType = EditArea.Ascii;
				float pos = (x - dataAsciiX)/(_dataAsciiXf)*_bytesPerLine;
				int p = Convert.ToInt32(Math.Max(0, Math.Floor(pos)));
				result = _columnStart + (l*_bytesPerLine) + p;
			}
			return result;
		}
		private PointF PositionToPoint(int index, EditArea type)
		{
			return PositionToPoint(index, type, false);
		}
		/// <summary>
		/// Returns the top-left pixel of a byte's text in the hex or character area, or (0,0) for
		/// an index outside the data or for area None. Unless exactPos is set, a hex point moves
		/// right by _charOffset characters so the caret sits on the digit being typed.
		/// </summary>
		private PointF PositionToPoint(int index, EditArea type, bool exactPos)
		{
			PointF result = new PointF(0.0f, 0.0f);
			if (_bytes == null || index < 0 || index >= _bytes.Length || type == EditArea.None)
				return result;
			// Line in view
			int line = Convert.ToInt32(Math.Floor(Convert.ToDouble(index - _columnStart) / _bytesPerLine));
			// Character position in line
			int ix = (index - (_columnStart + line*_bytesPerLine)) % _bytesPerLine;
			// Horizontal scroll pos
			float xBase = _addressX - _hScrollBar.Value * _charWidth;
			int width = 1;
			int offsetX = 0;
			// Compute character origin in page
			if (type == EditArea.Hex)
			{
				xBase = _dataHexX - _hScrollBar.Value * _charWidth + ((exactPos)?0.0f:_charOffset * _charWidth);
				width = HEX_DIGITS_PER_BYTE;
				// Adds one extra character for each whole group before the byte: with groups of 4
				// bytes, byte 5 starts 2 * 5 + 1 = 11 characters in.
				offsetX = ix/_maxCharToDisplayPerByteValue;
			}			
			else if (type == EditArea.Ascii)
			{
				xBase = _dataAsciiX - _hScrollBar.Value * _charWidth;
			}
			float offset = Convert.ToSingle(width*_charWidth*ix) + offsetX*_charWidth;
			// Coordinate
			result.X = xBase + offset;
			result.Y = _charHeight * line + _topMargin;
			return result;
		}
		/// <summary>
		/// Move the caret to the current position and show it only when it is visible
		/// </summary>
		private void UpdateCaret()
		{
			if (_caret != null)
			{
				SetCaretPos(_caretPosition, _dataType);
				// Get the visible part of the display rectangle
				System.Drawing.Rectangle rect = DisplayRect;
				// If caret coordinate in the visible part ok
				if (rect.Contains(_caret.Position + _caret.Size) &&
					rect.Contains(_caret.Position))
				{
					if (!_caret.Visible)
						_caret.Show();
				}
					// Its is not visible
				else if (_caret.Visible)
				{
					_caret.Hide();
				}
			}
		}
		/// <summary>
		/// Measures the font first, so the caret is one character wide and one line high, then
		/// places it at _caretPosition in the current area.
		/// </summary>
		private void CreateCaret()
		{
			ComputeCharSize();
			SizeF size = new SizeF(_charWidth, _charHeight);
			_caret = new SystemCaret(this, size.ToSize());
			SetCaretPos(_caretPosition, _dataType);
		}
		private void DestroyCaret()
		{
			if (_caret != null)
			{
				_caret.Dispose();
				_caret = null;
			}
		}
		/// <summary>
		/// Without a caret this does nothing, and _caretPosition is left unchanged as well.
		/// </summary>
		private void SetCaretPos(int position, EditArea type)
		{
			if (_caret != null)
			{
				_caretPosition = position;
				PointF p = PositionToPoint(position, type);
				Point np = Point.Round(p);
				_caret.Position = np;				
			}
		}
		/// <summary>
		/// Scroll horizontaly and verticaly untill caret position is visible
		/// </summary>
		private void AutoScroll()
		{
			if (_caret != null)
			{
				Rectangle crect = new Rectangle(_caret.Position, _caret.Size);
				// Visible client area
				Rectangle drect = DisplayRect;
				if (!drect.Contains(crect))
				{
					int t = 0;
					// Vertical overflow in pixels, negative above the view. An overflow of t = 20
					// with 13-pixel lines scrolls ceil(20 / 13) = 2 lines down.
					if (crect.Top < drect.Top)
					{
						t = crect.Top - (int) drect.Top;
					}
					else if (crect.Bottom > drect.Bottom)
					{
						t = crect.Bottom - (int) drect.Bottom;
					}
					if (t != 0)
					{
						int value = _vScrollBar.Value;
						int delta = Convert.ToInt32(Math.Sign(t) * Math.Ceiling(((float)Math.Abs(t))/_charHeight));
						value += delta;
						// Clamped to the bar's range.
						_vScrollBar.Value  = Math.Max(_vScrollBar.Minimum, Math.Min(value, _vScrollBar.Maximum));
					}
					// Horizontal overflow is handled the same way, in character widths.
					int l = 0;
					if (crect.Left < drect.Left)
					{
						l = (crect.Left - drect.Left);
					}
					else if (crect.Right > drect.Right)
					{
						l = (crect.Right - drect.Right);
					}
					if (l != 0)
					{
						int value = _hScrollBar.Value;
						int delta = Convert.ToInt32(Math.Sign(l) * Math.Ceiling(((float)Math.Abs(l))/_charWidth));
						value += delta;
						_hScrollBar.Value = Math.Max(_hScrollBar.Minimum, Math.Min(value, _hScrollBar.Maximum));
					}
				}
			}
		}
		/// <summary>
		/// Update Hex bytes values
		/// </summary>
		/// <param name="keyChar"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private bool TypeChar(EditArea type, char keyChar)
		{
			int priorCaretPosition = _caretPosition;
			// Hex
			if (type == EditArea.Hex)
			{
				// Lower-case hex digits are accepted by upper-casing them first.
				keyChar = Char.ToUpper(keyChar);
				// Only Upper case is considred
				if (((keyChar >= 'A' && keyChar <= 'F') || 
					(keyChar >= '0' && keyChar <= '9'))
					&& (_caretPosition >= 0 && _caretPosition < _bytes.Length))
				{
					byte oldByteValue = _bytes[_caretPosition];
					// At offset 0 the mask keeps the low digit and the typed digit goes into the
					// high one; at offset 1 the high digit is kept and the typed digit goes into
					// the low one. From 0x3C, typing A then 5 gives 0xAC and then 0xA5.
					int shift = ((_charOffset % 2)*4);
					int mask = 0x0F << shift;
					_bytes[_caretPosition] = Convert.ToByte((oldByteValue&mask)| (Convert.ToByte(keyChar.ToString(), 16) << (4-shift)));
					// Each digit adds 1 to the byte's edit count and gets its own undo entry, so a
					// fully typed byte takes two undos.
					Track(_caretPosition, 1);
					// Update undo buffer
					EditState einfo = new EditState(_caretPosition, oldByteValue, _bytes[_caretPosition]);
					_undoBuffer.Add(einfo);
					// Next char
					_charOffset = (_charOffset+1)%2;
					// If one byte has been entered
					if (_charOffset == 0)
					{
						//  Can move to next byte
						if (_caretPosition < _bytes.Length-1)
						{
							// Move caret position forward a character
							_caretPosition++;
						}
							// Else display cursor for second byte only.
						else 
						{
							// At the last byte the caret stays on the low digit for further
							// typing.
							_charOffset = 1;
						}
					}
				}					
			}
				// Ascii
			else if (type == EditArea.Ascii)
			{
				// Update an Ascii value and move to Next character
				if ((char.IsLetterOrDigit(keyChar) || char.IsPunctuation(keyChar) || char.IsSeparator (keyChar))
					&& (keyChar <= '\u00FF')
					&& (_caretPosition >= 0 && _caretPosition < _bytes.Length))
				{
					// The byte written is the character's code point, so 'é' becomes 0xE9. Control
					// characters and symbols such as '+' fail the test above and change nothing.
					byte oldByteValue = _bytes[_caretPosition];
					// Only Latin-1 characters get here: Convert.ToByte has no byte for those above 255.
					_bytes[_caretPosition] = Convert.ToByte(keyChar);
					Track(_caretPosition, 1);
					// Update undo buffer
					EditState einfo = new EditState(_caretPosition, oldByteValue, _bytes[_caretPosition]);
					_undoBuffer.Add(einfo);
					// Scroll forward
					if (_caretPosition < _bytes.Length-1)
					{
						_caretPosition++;
					}
				}
			}
			else
			{
				// With area None nothing is typed, and false is returned.
				return false;
			}
			AutoScroll();
			// Repaints the lines from the old caret to the new one, which covers the edited byte.
			UpdateDisplay(priorCaretPosition, _caretPosition-priorCaretPosition);
			return true;
		}

		/// <summary>
		/// Recomputes every x origin and width from the options and the character size, in order,
		/// since each area starts where the previous one ends.
		/// </summary>
		private void UpdateLayoutSettings()
		{
			_maxCharToDisplayPerByteValue = Convert.ToInt32(_byteFormat);
			_addressX = _charWidth + _leftBarWidth;
			// The address column takes _addressSize digits plus 2 characters of spacing.
			_dataHexX = _addressX + ((_showAddress) ? (_addressSize + 2) * _charWidth : 0.0f);			
			// Variable columns mode
			UpdateColumns();
			// Must follow UpdateColumns, which may change _columns.
			_bytesPerLine = _columns * _maxCharToDisplayPerByteValue;
			// Show Hex
			_dataHexXf = (_showHex) ? (2*_maxCharToDisplayPerByteValue + 1) * _charWidth * _columns - _charWidth
				: 0.0f;
			// The hex width is 2 digits per byte plus one blank per group, less the blank after
			// the last group: 16 groups of one byte take 3 * 16 - 1 = 47 characters. The character
			// area starts BORDER_GAP characters after it.
			_dataAsciiX = _dataHexX + _dataHexXf + ((_showHex) ? BORDER_GAP : 0) * _charWidth;
			_dataAsciiXf = _bytesPerLine * _charWidth;
			// A new line width changes which byte is at the top of the view, so _columnStart is
			// recomputed from the scroll value.
			_columnStart = _vScrollBar.Value * _bytesPerLine;
			
			Invalidate();
		}

		/// <summary>
		/// Fit the number of columns to the view in variable columns mode
		/// </summary>
		private void UpdateColumns()
		{
			if (ColumnsMode == ColumnMode.Variable)
			{
				// Fit to view
				int columns = Convert.ToInt32((base.ClientSize.Width - _dataHexX - (_vScrollBar.Visible ? _vScrollBar.Width : 0))/_charWidth);
				int bytesPerLine = 0;
				// A group of g bytes needs 2g hex digits, one blank and g characters, so 3g + 1
				// characters, after 2 are reserved for the border gap. For example, 100 characters
				// with g = 1 give (100 - 2) / 4 = 24 groups.
				if (_showHex && _showAscii)
					bytesPerLine = (columns-2)/(3*_maxCharToDisplayPerByteValue+1);
				else if (_showHex)
					bytesPerLine = columns/(2*_maxCharToDisplayPerByteValue+1);
				else if (_showAscii)
					bytesPerLine = columns/_maxCharToDisplayPerByteValue;
				// At least one group is always kept.
				if (bytesPerLine <= 0)
					bytesPerLine = 1;
				if (bytesPerLine != _columns)
				{
					_columns = bytesPerLine;
				}
			}
		}

		/// <summary>
		/// Invalidate the lines holding the given bytes
		/// </summary>
		/// <param name="position"></param>
		/// <param name="length"></param>
		private void UpdateDisplay(int position, int length)
		{
			int mark = (position - _columnStart) / _bytesPerLine;
			int endMark = (position + length - _columnStart) / _bytesPerLine;
			int top = Convert.ToInt32(mark*_charHeight + _topMargin);
			int height = Convert.ToInt32(Math.Max(1, endMark - mark) * _charHeight);
			Rectangle rect = new Rectangle(ClientRectangle.Left, top, ClientRectangle.Width,  height);
			// Invalidate display
			Invalidate(rect);
		}
		/// <summary>
		/// Show, hide and size the scroll bars
		/// </summary>
		private void UpdateScrollBars()
		{
			// Nothing to scroll without data
			if (_vScrollBar== null || _hScrollBar == null || _bytes == null || _bytes.Length == 0) return;
			// One line more than the full lines, so a partial last line has room; columnEnd is the
			// right edge of the content in characters.
			int lines = _bytes.Length/_bytesPerLine + 1;
			int columnEnd = Convert.ToInt32(_dataAsciiX /_charWidth) + ((_showAscii) ? _bytesPerLine : 0);
			Rectangle clientRect = ClientRectangle;
			
			// Displayable lines
			int displayableLines = Convert.ToInt32((clientRect.Height - _topMargin - (_hScrollBar.Visible ? _hScrollBar.Height : 0))/_charHeight);
			// Displayble columns
			int columns= Convert.ToInt32((clientRect.Width - _leftBarWidth - (_vScrollBar.Visible ? _vScrollBar.Width : 0))/_charWidth);
			// When the control is too small for any text, the bars are left as they are.
			if (columns < 0 || displayableLines < 0)
				return;
			// Both bars start shown. ForcedBoth keeps them so; the other modes remove bars by
			// direction and, with Autoscroll, drop a bar whose direction already fits.
			bool showVerticalScrollBar = true;
			bool showHorizontalScrollBar = true;
			// Update autoscroll
			if (_scrollBars != HexEditScrollBars.ForcedBoth)
			{
				if (_scrollBars == HexEditScrollBars.None)
				{					
					showVerticalScrollBar = showHorizontalScrollBar = false;
				}
				else
				{
					if (_scrollBars == HexEditScrollBars.Horizontal)
					{
						showVerticalScrollBar = false;
					}
					else if (_scrollBars == HexEditScrollBars.Vertical)
					{
						showHorizontalScrollBar = false;
					}
					else if (_scrollBars == HexEditScrollBars.None)
					{
						showVerticalScrollBar= showHorizontalScrollBar = false;
					}
					if (_autoScroll)
					{
						if (columns >= columnEnd)
						{
							showHorizontalScrollBar = false;
						}
						if (displayableLines >= lines)
						{
							showVerticalScrollBar = false;
						}
					}
					// Forced horizontal or forced vertical puts that bar back even when the
					// content fits.
					showHorizontalScrollBar = showHorizontalScrollBar || (_scrollBars == HexEditScrollBars.ForcedHorizontal);
					showVerticalScrollBar = showVerticalScrollBar || (_scrollBars == HexEditScrollBars.ForcedVertical);
				}
			}
			
			_hScrollBar.SuspendLayout();
			_vScrollBar.SuspendLayout();
			
			// Save current values otherwise they are changed when 
			// setting the visibility of the scroll bars
			int currentHValue = _hScrollBar.Value; 
			// The values saved before changing Visible are restored, clamped, below.
			int currentVValue = _vScrollBar.Value;

			_hScrollBar.Visible = showHorizontalScrollBar;
			_vScrollBar.Visible = showVerticalScrollBar;
			// Horizontal Scroll Bar
			if (showHorizontalScrollBar)
			{
				int t = 0;
				if (showVerticalScrollBar)
				{
					t = _vScrollBar.Width;
				}
				// The horizontal bar counts characters: a page is the visible width and the
				// maximum is the content's right edge.
				_hScrollBar.LargeChange = columns;
				_hScrollBar.Maximum = showHorizontalScrollBar?Math.Max(0, columnEnd):0;
				_hScrollBar.Bounds = new Rectangle(
					clientRect.Left, 
					clientRect.Bottom - _hScrollBar.Height, 
					clientRect.Width - t,
					_hScrollBar.Height);
				// Clamped so the last page still fills the view.
				_hScrollBar.Value = Math.Max(_hScrollBar.Minimum, Math.Min(_hScrollBar.Maximum-columns+1, currentHValue));
			}
			else
			{
				// A hidden bar is reset to 0, so drawing uses no offset in that direction.
				_hScrollBar.Value = 0;
			}
			// Vertical ScrollBar
			if (showVerticalScrollBar)
			{
				int t = 0;
				if (showHorizontalScrollBar)
				{
					t = _hScrollBar.Height;
				}
				// The vertical bar counts lines; through OnVScrollChanged, its value times
				// _bytesPerLine becomes _columnStart.
				_vScrollBar.LargeChange = displayableLines;
				_vScrollBar.Maximum = showVerticalScrollBar?Math.Max(0, lines):0;
				_vScrollBar.Bounds = new Rectangle(
					clientRect.Right - _vScrollBar.Width, 
					0, _vScrollBar.Width,
					clientRect.Height - t);
				// Clip value between newValue and [minimum, maximum-largechange+1]
				_vScrollBar.Value = Math.Max(_vScrollBar.Minimum, Math.Min(_vScrollBar.Maximum-displayableLines+1, currentVValue));
			}
			else
			{
				_vScrollBar.Value = 0;
			}
			_vScrollBar.ResumeLayout(false);
			_hScrollBar.ResumeLayout(false);
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Draw the address of each visible line
		/// </summary>
		private void DrawAddresses(Graphics g, IntPtr hdc, int start, int end)
		{
			if (_showAddress)
			{
				int firstColumn = Convert.ToInt32(_addressX / _charWidth);
				int addressColumns = _addressSize;
				// Skipped when the address column is scrolled entirely off to the left.
				if (_hScrollBar.Value < firstColumn + addressColumns)
				{
					// start / _bytesPerLine equals the scroll value, so the first address sits at
					// the top margin.
					PointF p = new PointF(_addressX - _hScrollBar.Value * _charWidth, _topMargin + (start / _bytesPerLine - _vScrollBar.Value) * _charHeight);
					StringBuilder format = new StringBuilder();
					switch (_addressFormat)
					{
						case AddressFormat.Hex:
							format.Append("X");
							break;
						case AddressFormat.Decimal:
							format.Append("D");
							break;
						default:
							format.Append("X");
							break;
					}
					// Builds a format such as X8, zero padded to _addressSize digits. With base
					// 0x1000 and index 32 the line reads 00001020.
					format.Append(_addressSize);
					SolidBrush brush = Enabled ? _AddressBrush : _InactiveForeBrush;
					// The previous text color is restored after the loop.
					int oldColor = SetTextColor(hdc, RGB(brush.Color.R, brush.Color.G, brush.Color.B));
					int index = start;
					while (index < end && p.Y < ClientRectangle.Height)
					{
						long address = _addressBase + index;
						string text = address.ToString(format.ToString());
						TextOut(hdc, Convert.ToInt32(p.X), Convert.ToInt32(p.Y), text, text.Length);
						p.Y += _charHeight;
						index += _bytesPerLine;
					}
					SetTextColor(hdc, oldColor);
				}
			}
		}
		/// <summary>
		/// Draw the hex values of the visible bytes
		/// </summary>
		private void DrawHexValues(Graphics g, IntPtr hdc, int start, int end, bool showSelection)
		{
			if (_showHex)
			{
				int firstColumn = Convert.ToInt32(_dataHexX / _charWidth);
				int hexColumns = Convert.ToInt32(_dataHexXf / _charWidth);
				// Drawn only if part of the hex area lies right of the scroll offset.
				if (_hScrollBar.Value < firstColumn + hexColumns)
				{
					float lineX = _dataHexX - _hScrollBar.Value * _charWidth;
					float lineY = _topMargin + (start / _bytesPerLine - _vScrollBar.Value) * _charHeight;
					PointF p = new PointF(lineX, lineY);
					// Mark the ascii caret position under the hex value
					bool showCaretLine = _dataType == EditArea.Ascii && Focused && Enabled && _caret != null;
					// The text color is switched only when a byte needs a different one, starting
					// from black.
					int textColor = RGB(0, 0, 0);
					SetTextColor(hdc, textColor);
					int selectionColor = RGB(_HighlightBrush.Color.R, _HighlightBrush.Color.G, _HighlightBrush.Color.B);
					int lineStart = start;
					while (lineStart < end && p.Y < ClientRectangle.Height)
					{
						int column = 0;
						// Stops at the end of the line, the right edge of the control or the end
						// of the data, so a short last line is drawn only in part.
						while (column < _bytesPerLine && p.X < ClientRectangle.Width && lineStart + column < _bytes.Length)
						{
							int index = lineStart + column;
							bool selected = false;
							bool inSelection = index >= _selectionStart && index < _selectionEnd;
							bool columnsMode = _selectionMode == SelectionMode.Columns;
							if (columnsMode)
							{
								// In column mode the selection is also limited to the chosen
								// columns on each line.
								inSelection = inSelection && (column >= _selectionColStart && column < _selectionColEnd);
							}
							if (inSelection && showSelection)
							{
								// The fill covers the blank before a byte that starts a group
								// inside the selection, so a selected range forms one solid band.
								// The first selected byte, column 0 and the first column of a
								// column selection start at their digits.
								bool noGapBefore = index == _selectionStart || column % _maxCharToDisplayPerByteValue != 0 || column == 0 || (columnsMode && column == _selectionColStart);
								bool narrow;
								// Wide fills, 3 characters including the blank, are used for group
								// starts past column 0 in selections longer than one byte; narrow
								// fills cover only the 2 digits.
								if (column % _maxCharToDisplayPerByteValue == 0 && column != 0 && _selectionLength != 1
									&& (column != _bytesPerLine - 1 || index != _selectionStart))
								{
									narrow = columnsMode && column == _selectionColStart;
								}
								else
								{
									narrow = true;
								}
								float left = p.X - (noGapBefore ? 0f : _charWidth);
								float width = _charWidth * (narrow ? 2 : 3);
								// Each fill makes and frees its own brush handle.
								IntPtr hBrush = CreateSolidBrush(selectionColor);
								Rectangle r = Rectangle.Truncate(new RectangleF(left, p.Y, width, _charHeight));
								NativeRect rect = new NativeRect();
								rect.Left = r.Left;
								// Right is exclusive, so adding 1 makes the fill reach the
								// truncated right edge.
								rect.Right = r.Right + 1;
								rect.Top = r.Top;
								rect.Bottom = r.Bottom;
								IntPtr hOldBrush = SelectObject(hdc, hBrush);
								FillRect(hdc, ref rect, hBrush);
								SelectObject(hdc, hOldBrush);
								DeleteObject(hBrush);
								selected = true;
							}
							// Even groups use the alternate color, which has an effect only when
							// it differs from ForeColor.
							bool alternate = column / _maxCharToDisplayPerByteValue % 2 == 0 && AlternateColor != ForeColor;
							string text = _bytes[index].ToString("X2");
							// When the caret is in the character area, the matching hex byte is
							// underlined with the selection pen.
							if (index == _caretPosition && showCaretLine)
							{
								PointF from = new PointF(p.X, p.Y + _charHeight - 1f);
								PointF to = new PointF(p.X + 2f * _charWidth, from.Y);
								Point pFrom = Point.Truncate(from);
								Point pTo = Point.Truncate(to);
								Point previous = new Point(0, 0);
								IntPtr hPen = CreatePen(PS_SOLID, Convert.ToInt32(_SelectionPen.Width), RGB(_SelectionPen.Color.R, _SelectionPen.Color.G, _SelectionPen.Color.B));
								IntPtr hOldPen = SelectObject(hdc, hPen);
								MoveToEx(hdc, pFrom.X, pFrom.Y, ref previous);
								LineTo(hdc, pTo.X, pTo.Y);
								SelectObject(hdc, hOldPen);
								DeleteObject(hPen);
							}
							// Color priority: disabled, then selected, modified, alternate, and
							// finally normal.
							SolidBrush brush = !Enabled ? _InactiveForeBrush 
								: selected ? _HighlightForeBrush 
								: _modified.Contains(index) ? _ModifiedBrush 
								: alternate ? _AlternateBrush 
								: _ForeBrush;
							int color = RGB(brush.Color.R, brush.Color.G, brush.Color.B);
							if (textColor != color)
							{
								SetTextColor(hdc, color);
								textColor = color;
							}
							TextOut(hdc, Convert.ToInt32(p.X), Convert.ToInt32(p.Y), text, 2);
							// Two digits per byte plus one blank after each group, matching
							// PositionToPoint.
							p.X += 2f * _charWidth;
							if ((column + 1) % _maxCharToDisplayPerByteValue == 0)
							{
								p.X += _charWidth;
							}
							column++;
						}
						p.Y += _charHeight;
						p.X = lineX;
						lineStart += _bytesPerLine;
					}
				}
			}
		}
		/// <summary>
		/// Draw the ascii representation of the visible bytes
		/// </summary>
		private void DrawAsciiValues(Graphics g, IntPtr hdc, int start, int end, bool showSelection)
		{
			if (_showAscii)
			{
				int firstColumn = Convert.ToInt32(_dataAsciiX / _charWidth);
				int lastColumn = firstColumn + _bytesPerLine;
				// Drawn unless the scroll offset lies past the area's right edge.
				int visibleColumns = lastColumn - _hScrollBar.Value + 1;
				if (visibleColumns > 0)
				{
					float lineX = _dataAsciiX - _hScrollBar.Value * _charWidth;
					float lineY = _topMargin + (start / _bytesPerLine - _vScrollBar.Value) * _charHeight;
					PointF p = new PointF(lineX, lineY);
					// Mark the hex caret position under the ascii value
					bool showCaretLine = _dataType == EditArea.Hex && Focused && Enabled && _caret != null;
					int textColor = RGB(0, 0, 0);
					SetTextColor(hdc, textColor);
					int selectionColor = RGB(_HighlightBrush.Color.R, _HighlightBrush.Color.G, _HighlightBrush.Color.B);
					int lineStart = start;
					while (lineStart < end && p.Y < ClientRectangle.Height)
					{
						int column = 0;
						while (column < _bytesPerLine && p.X < ClientRectangle.Width && lineStart + column < _bytes.Length)
						{
							int index = lineStart + column;
							bool selected = false;
							bool inSelection = index >= _selectionStart && index < _selectionEnd;
							if (_selectionMode == SelectionMode.Columns)
							{
								inSelection = inSelection && (column >= _selectionColStart && column < _selectionColEnd);
							}
							if (inSelection && showSelection)
							{
								// Each selected character gets a one-character fill; this area has
								// no gaps between bytes.
								float left = lineX + column * _charWidth;
								IntPtr hBrush = CreateSolidBrush(selectionColor);
								Rectangle r = Rectangle.Truncate(new RectangleF(left, p.Y, _charWidth, _charHeight));
								NativeRect rect = new NativeRect();
								rect.Left = r.Left;
								rect.Right = r.Right + 1;
								rect.Top = r.Top;
								rect.Bottom = r.Bottom;
								IntPtr hOldBrush = SelectObject(hdc, hBrush);
								FillRect(hdc, ref rect, hBrush);
								SelectObject(hdc, hOldBrush);
								DeleteObject(hBrush);
								selected = true;
							}
							// Each byte maps to the character with the same code, 0 to 255, and
							// control codes print as '.'.
							char c = Convert.ToChar(_bytes[index]);
							string text = char.IsControl(c) ? "." : c.ToString();
							// When the caret is in the hex area, the matching character is
							// underlined.
							if (index == _caretPosition && showCaretLine)
							{
								float x = lineX + column * _charWidth;
								PointF from = new PointF(x, p.Y + _charHeight - 1f);
								PointF to = new PointF(x + _charWidth, from.Y);
								Point pFrom = Point.Truncate(from);
								Point pTo = Point.Truncate(to);
								Point previous = new Point(0, 0);
								IntPtr hPen = CreatePen(PS_SOLID, Convert.ToInt32(_SelectionPen.Width), RGB(_SelectionPen.Color.R, _SelectionPen.Color.G, _SelectionPen.Color.B));
								IntPtr hOldPen = SelectObject(hdc, hPen);
								MoveToEx(hdc, pFrom.X, pFrom.Y, ref previous);
								LineTo(hdc, pTo.X, pTo.Y);
								SelectObject(hdc, hOldPen);
								DeleteObject(hPen);
							}
							// Same priority as in the hex area, but without the alternate color.
							SolidBrush brush = !Enabled ? _InactiveForeBrush 
								: selected ? _HighlightForeBrush 
								: _modified.Contains(index) ? _ModifiedBrush 
								: _ForeBrush;
							int color = RGB(brush.Color.R, brush.Color.G, brush.Color.B);
							if (textColor != color)
							{
								SetTextColor(hdc, color);
								textColor = color;
							}
							TextOut(hdc, Convert.ToInt32(p.X), Convert.ToInt32(p.Y), text, 1);
							p.X += _charWidth;
							column++;
						}
						p.Y += _charHeight;
						p.X = lineX;
						lineStart += _bytesPerLine;
					}
				}
			}
		}
		/// <summary>
		/// Draw the left bar and the visible bookmarks
		/// </summary>
		private void DrawLeftBar(Graphics g)
		{
			if (_leftBarWidth > 0)
			{
				Rectangle rect = ClientRectangle;
				rect.Width = _leftBarWidth;
				SolidBrush brush = Enabled ? _LeftBarBrush : _InactiveBackBrush;
				g.FillRectangle(brush, rect);
				rect.Height -= 1;
				// The border uses a darker shade of the bar color from ConvertColor.DarkenColor.
				g.DrawRectangle(new Pen(ConvertColor.DarkenColor(brush.Color, 0.3f)), rect);
				if (_bookmarks.Count > 0)
				{
					// BinarySearch returns the complement of the insertion point when _columnStart
					// is not itself bookmarked, so first is the first bookmark at or past the top
					// of the view.
					int first = _bookmarks.BinarySearch(_columnStart);
					if (first < 0)
					{
						first = ~first;
					}
					Color color = Enabled ? _bookmarkColor : _inactiveForeColor;
					// Markers take 60% of the bar width and of the line height, centered in their
					// line.
					float width = _leftBarWidth * 0.6f;
					float height = _charHeight * 0.6f;
					float x = Math.Max(0f, (_leftBarWidth - width) / 2f);
					float y = Math.Max(0f, (_charHeight - height) / 2f) + _topMargin;
					SolidBrush bookmarkBrush = new SolidBrush(color);
					for (int i = first; i < _bookmarks.Count; i++)
					{
						int position = _bookmarks[i];
						int line = (position - _columnStart) / _bytesPerLine;
						RectangleF bounds = new RectangleF(x, y + line * _charHeight, width, height);
						DrawBookmark(g, bookmarkBrush, bounds);
					}
				}
			}
		}
		/// <summary>
		/// Fills the shape and outlines it in a darker shade of the same color. Image draws the
		/// image alone, and nothing is drawn when there is no image.
		/// </summary>
		private void DrawBookmark(Graphics g, SolidBrush brush, RectangleF bounds)
		{
			switch (_bookmarkShape)
			{
				case BookmarkShape.Circle:
					g.FillEllipse(brush, bounds);
					g.DrawEllipse(new Pen(ConvertColor.DarkenColor(brush.Color, 0.4f)), bounds);
					return;
				case BookmarkShape.Diamond:
				{
					// A square shrunk by a pixel on each side and rotated 45 degrees about its
					// center becomes a diamond.
					bounds.Inflate(-1f, -1f);
					Matrix matrix = new Matrix();
					matrix.RotateAt(45f, new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f));
					GraphicsPath path = new GraphicsPath();
					path.AddRectangle(bounds);
					path.Transform(matrix);
					g.FillPath(brush, path);
					g.DrawPath(new Pen(ConvertColor.DarkenColor(brush.Color, 0.4f)), path);
					return;
				}
				case BookmarkShape.Square:
					g.FillRectangle(brush, bounds);
					g.DrawRectangle(new Pen(ConvertColor.DarkenColor(brush.Color, 0.4f)), bounds.X, bounds.Y, bounds.Width, bounds.Height);
					return;
				case BookmarkShape.Triangle:
				{
					// A triangle pointing right: top-left corner, middle of the right edge,
					// bottom-left corner.
					GraphicsPath path = new GraphicsPath();
					PointF top = bounds.Location;
					PointF tip = top;
					tip.Y += bounds.Height / 2f;
					tip.X += bounds.Width;
					PointF bottom = top;
					bottom.Y += bounds.Height;
					path.AddPolygon(new PointF[] {top, tip, bottom});
					g.FillPath(brush, path);
					g.DrawPath(new Pen(ConvertColor.DarkenColor(brush.Color, 0.4f)), path);
					return;
				}
				case BookmarkShape.Image:
					if (BookmarkImage != null)
					{
						g.DrawImage(BookmarkImage, bounds);
						return;
					}
					break;
				default:
					g.FillEllipse(brush, bounds);
					g.DrawEllipse(new Pen(ConvertColor.DarkenColor(brush.Color, 0.4f)), bounds);
					break;
			}
		}
		/// <summary>
		/// Outlines each region, starting from the region nearest the top of the view. Each path is
		/// stroked and then filled with the pen's darkened color.
		/// </summary>
		private void DrawHighlightRegions(Graphics g, IntPtr hdc, int start, int end)
		{
			if (_highlightRegions.Count == 0)
			{
				return;
			}
			int first = _highlightRegions.Nearest(_columnStart);
			for (int i = first; i < _highlightRegions.Count; i++)
			{
				HighlightRegion region = _highlightRegions[i];
				Pen pen = new Pen(new SolidBrush(ConvertColor.DarkenColor(region.Color, 0.4f)), 2f);
				pen.DashStyle = DashStyle.Dash;
				int regionStart = region.Start;
				// Regions are ordered by start, so the first one past the view ends the loop.
				if (regionStart > end)
				{
					return;
				}
				int regionLength = region.Length;
				bool drawHex = false;
				bool drawAscii = false;
				switch (_highlightRegionMode)
				{
					case HighlightRegionMode.Ascii:
						drawAscii = true;
						break;
					case HighlightRegionMode.Hex:
						drawHex = true;
						break;
					case HighlightRegionMode.Both:
						drawHex = drawAscii = true;
						break;
					case HighlightRegionMode.None:
						break;
				}
				if (drawHex && _showHex)
				{
					GraphicsPath path = GetGraphicsPath(regionStart, regionLength, EditArea.Hex);
					DrawRegionPath(g, hdc, pen, path);
				}
				if (drawAscii && _showAscii)
				{
					GraphicsPath path = GetGraphicsPath(regionStart, regionLength, EditArea.Ascii);
					DrawRegionPath(g, hdc, pen, path);
				}
			}
		}
		/// <summary>
		/// Empty paths, from regions with no length or lying above the view, are skipped.
		/// </summary>
		private void DrawRegionPath(Graphics g, IntPtr hdc, Pen pen, GraphicsPath path)
		{
			if (path.PointCount != 0)
			{
				g.DrawPath(pen, path);
				g.FillPath(new SolidBrush(pen.Color), path);
			}
		}
		/// <summary>
		/// Draws vertical lines through the blank after each group, from the top to the bottom of
		/// the drawn lines.
		/// </summary>
		private void DrawGroupLines(Graphics g, IntPtr hdc, int start, int end)
		{
			if (!_showGroupLines)
			{
				return;
			}
			Pen pen = new Pen(ConvertColor.DarkenColor(_backColor, 0.4f), STROKE_THICK);
			if (_groupLinesDashStyle == DashStyle.Custom)
			{
				if (_groupLinesDashPattern != null)
				{
					pen.DashPattern = _groupLinesDashPattern;
				}
				else
				{
					pen.DashStyle = DashStyle.Solid;
				}
			}
			else
			{
				pen.DashStyle = _groupLinesDashStyle;
			}
			float top = _topMargin + (start / _bytesPerLine - _vScrollBar.Value) * _charHeight;
			// The height is the drawn byte count in lines, rounded up.
			float bottom = top + (float) Math.Ceiling((float)(end - start) / (float)_bytesPerLine) * _charHeight;
			// One group is 2g digits plus a blank. The first line sits in the middle of the first
			// blank, half a character before its end, shifted left one pixel.
			float step = (2 * _maxCharToDisplayPerByteValue + 1) * _charWidth;
			float x = _dataHexX - _hScrollBar.Value * _charWidth + step - _charWidth / 2f - 1f;
			int group = 0;
			while (group < _columns && x < ClientRectangle.Right)
			{
				g.DrawLine(pen, x, top, x, bottom);
				group++;
				x += step;
			}
		}
		/// <summary>
		/// A 9-pixel box with a horizontal bar, in the light control color.
		/// </summary>
		private void DrawCollapseBox(Graphics g, IntPtr hdc, float x, float y)
		{
			g.DrawRectangle(SystemPens.ControlLight, x, y, 9f, 9f);
			g.DrawLine(SystemPens.ControlLight, x + 2f, y + 5f, x + 7f, y + 5f);
		}
		/// <summary>
		/// The same box as DrawCollapseBox with one more stroke.
		/// </summary>
		private void DrawExpandBox(Graphics g, IntPtr hdc, float x, float y)
		{
			g.DrawRectangle(SystemPens.ControlLight, x, y, 9f, 9f);
			g.DrawLine(SystemPens.ControlLight, x + 2f, y + 5f, x + 7f, y + 5f);
			g.DrawLine(SystemPens.ControlLight, x + 5f, y + 2f, x + 5f, y + 2f);
		}
		#endregion

		#region Handlers
		/// <summary>
		/// Ties scrolling to the data: the top line's first byte is the scroll value times bytes
		/// per line, and painting starts there.
		/// </summary>
		private void OnVScrollChanged(object sender, EventArgs e)
		{
			_columnStart = _vScrollBar.Value * _bytesPerLine;
			Invalidate(false);
		}

		/// <summary>
		/// The horizontal offset is read from the bar during drawing, so a repaint is all that is
		/// needed.
		/// </summary>
		private void OnHScrollChanged(object sender, EventArgs e)
		{
			Invalidate(false);
		}
		#endregion
		
		#region Getters
		
		/// <summary>
		/// Copies the selection into a new array. In Columns mode each line contributes only its
		/// selected columns, packed one row after another. With columns 2 to 6, 16 bytes per line
		/// and SelectionLength 8 from start 2, it copies bytes 2..5 and 18..21.
		/// </summary>
		private byte[] GetSelectedBytes()
		{
			int length = SelectionLength;
			byte[] selectedBytes = new byte[length];
			if (_selectionMode == SelectionMode.Columns)
			{
				int column = _selectionColEnd-_selectionColStart;
				int startIndex = 0;
				int line = 0;
				while (startIndex < length)
				{
					// Each row starts _bytesPerLine further on in the data and column bytes
					// further on in the result.
					Array.Copy(_bytes, (line*_bytesPerLine)+SelectionStart, selectedBytes, line*column, column);
					startIndex += column;
					++line;
				}
			}
			else
			{
				Array.Copy(_bytes, SelectionStart, selectedBytes, 0, length);
			}
			return selectedBytes;
		}
		/// <summary>
		/// Overwrites the selection with the buffer. It records the old and new bytes, the start,
		/// the column width and the mode, so Undo and Redo can replay the change. With no selection
		/// nothing changes.
		/// </summary>
		private void ReplaceSelectedBytes(byte[] buffer)
		{
			byte[] selectedBytes = GetSelectedBytes();
			if (selectedBytes.Length > 0)
			{
				// Add Selected values to stack
				EditState einfo = new EditState(SelectionStart, selectedBytes, buffer, _selectionColEnd-_selectionColStart, _selectionMode);
				_undoBuffer.Add(einfo);
				// Returns one past the last byte written, which is where the caret goes.
				int location = UndoRedoAction(buffer, _selectionMode, SelectionStart, SelectionLength, _selectionColEnd-_selectionColStart, 1); 
				// Set caret position
				SetCaretPos(location, _dataType);
				// Invalidate the area
				Invalidate();
				// Auto scroll
				AutoScroll();
			}
		}
		/// <summary>
		/// Returns the hex string representation of a byte array
		/// </summary>
		/// <returns></returns>
		private string byte2string(byte[] value)
		{
			StringBuilder buffer = new StringBuilder();
			if (value != null)
			{
				for (int i=0; i<value.Length; i++) 
				{
					buffer.Append(value[i].ToString("X2"));
				}
			}
			return buffer.ToString();
		}
		/// <summary>
		/// Return array of bytes parsed from a hex string
		/// </summary>
		/// <param name="value"></param>
		private byte[] GetBytes(string value)
		{
			// A list that will contain bytes
			ArrayList bytesValues = new ArrayList();
			// remove spaces do not use the Trim function since
			// it changes the length of the string => invalid index
			value = value.Replace(" ", "").Replace(Environment.NewLine, "");
			while (value.Length > 0)
			{
				try
				{
					// Reads two digits at a time, or one at the end: "0a 1" gives {0x0A, 0x01}.
					int n = Math.Min(2, value.Length);
					byte currByte = Byte.Parse(value.Substring(0, n), NumberStyles.HexNumber);
					value = value.Remove(0, n);
					bytesValues.Add(currByte);
				}
				catch (FormatException )
				{
					// Stops at the first pair that is not hex and keeps what was read before it:
					// "12zz34" gives {0x12}.
					break;
				}
			}
			return (byte[]) bytesValues.ToArray(typeof(byte));
		}
		/// <summary>
		/// Builds text for the selection from the caret's area: characters for the character area,
		/// hex digits for the hex area, nothing for None. A new line starts after each line's last
		/// selected column. Formatted text separates groups with blanks, right-aligns each line and
		/// ends it with a line break.
		/// </summary>
		private string GetSelectedText(bool formatted)
		{
			StringBuilder buffer = new StringBuilder();
			StringBuilder convert = new StringBuilder();
			
			int length= SelectionLength;
			int start = SelectionStart;
			int columns = _bytesPerLine;
			int columnStart = _selectionColStart;
			if (_selectionMode == SelectionMode.Columns)
			{
				columns = _selectionColEnd-_selectionColStart;
				columnStart = 0;
			}

			int i=0;
			int j=start;
			while ( i < length  )
			{
				// In Lines mode, line ends are counted from the selection's own column: starting
				// at column 14 of 16, the break comes after the second byte.
				bool carrierReturn = (0 == ((columnStart+i+1)%columns));
				if (_dataType == EditArea.Ascii)
				{
					char currByte = Convert.ToChar(_bytes[j]);
					convert.Append(Char.IsControl(currByte) ? "." : currByte.ToString());
				}
				else if (_dataType == EditArea.Hex)
				{
					string @sbyte = _bytes[j].ToString("X2");
					convert.Append(@sbyte);
					if (formatted && !carrierReturn)
					{
						if ((j+1) % _maxCharToDisplayPerByteValue == 0) 
						{
							convert.Append(' ');
						}
					}
				}
				
				if (carrierReturn)
				{
					// In Columns mode this skips the unselected bytes between the end of one
					// line's columns and the start of the next.
					j += _bytesPerLine - columns;
					if (formatted)
					{
						int w = (_dataType == EditArea.Ascii) 
							? columns 
							: columns/_maxCharToDisplayPerByteValue*(2*_maxCharToDisplayPerByteValue+1)-1;
						// Builds a format such as {0,47:D}, which right-aligns the line in that
						// many characters.
						string format = string.Format("{{0,{0}:D}}", w);
						buffer.AppendFormat(format, convert);
						buffer.Append(Environment.NewLine);
					}
					else
					{
						buffer.Append(convert);
					}
					convert.Remove(0, convert.Length);
				}
				i++;
				j++;
			}
			// The last, incomplete line is appended without a line break.
			buffer.Append(convert);
			return buffer.ToString();
		}
		/// <summary>
		/// Returns the outline of the given bytes in the hex or ascii area
		/// </summary>
		/// <param name="position"></param>
		/// <param name="length"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private GraphicsPath GetGraphicsPath(int position, int length, EditArea type)
		{
			GraphicsPath path = new GraphicsPath();
			if (length <= 0)
				return path;
			// Last byte position
			int end = position + length - 1;
			// last byte not in view
			if (end < _columnStart)
				return path;
			// Clip
			position= Math.Max(position, _columnStart);
			// The range is clipped so it starts no earlier than the top of the view.
			end = Math.Min(end, _bytes.Length);
			
			// exactPos ignores the typing digit offset, so outlines sit on byte boundaries.
			PointF ps	= PositionToPoint(position, type, true);
			PointF pe	= PositionToPoint(end, type, true);
			float  x	= 0.0f;
			float  ex	= 0.0f;
			// Compute scroll offset
			float hScroll = _hScrollBar.Value * _charWidth;
			// Constant to draw border
			float widthFactor = 0f;
			// Dimension of the frame
			if (type == EditArea.Hex)
			{
				x = _dataHexX - hScroll;
				ex = x + _dataHexXf;
				// The right edge goes past the last byte's two digits; widthFactor, 0 here, would
				// widen both sides.
				pe.X+= (2.0f + widthFactor)*_charWidth;
				ps.X-= widthFactor * _charWidth;
			}
			else if (type == EditArea.Ascii)
			{
				x = _dataAsciiX - hScroll;
				ex = x + _dataAsciiXf;
				pe.X+= _charWidth;
			}
			// Update left and right border
			x = x - widthFactor * _charWidth;
			ex = ex + widthFactor * _charWidth;
			// Add padding
			pe.Y += _charHeight;
			// pe must be >= ps
			if (pe.Y - ps.Y == _charHeight)
			{
				// Same line: a plain box from the first byte to just after the last.
				path.AddRectangle(new RectangleF(ps, new SizeF(pe.X-ps.X, pe.Y-ps.Y)));
			}
			else
			{
				// Add border
				PointF p1= new PointF(x, ps.Y+_charHeight);
				PointF p2 = new PointF(ps.X,p1.Y);
				
				// The points are joined in order: the left edge under the first line, across to
				// the first byte, up, then right to the area's edge. The next segment drops to the
				// last line on its own.
				path.AddLine(p1, p2);
				path.AddLine(p2, ps);
				path.AddLine(ps, new PointF(ex, ps.Y));

				PointF p3 = new PointF(ex, pe.Y-_charHeight);
				PointF p4 = new PointF(pe.X, p3.Y);
				PointF p5 = new PointF(x, pe.Y);
				// Then across the top of the last line to just after its last byte, down, and left
				// to the area's edge; CloseFigure returns to the starting point.
				path.AddLine(p3, p4);
				path.AddLine(p4,pe);
				path.AddLine(pe, p5);
				path.CloseFigure();
			}
			return path;
		}
		#endregion
		#endregion
	}
}
