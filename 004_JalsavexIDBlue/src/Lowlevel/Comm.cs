using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Provides an interface for serial port communications.
	/// </summary>
	internal class Comm
	{
		#region constructors
		/// <summary>
		/// Comm Constructor
		/// </summary>
		public Comm()
		{
		}
		//======================================
		/// <summary>
		/// Overloaded Comm Constructor. Allows all of the Comm port settings to be
		/// set at the time of instantial.
		/// </summary>
		/// <param name="port">COM port to use</param>
		/// <param name="baudrate">Baud Rate to use.</param>
		/// <param name="parity">Parity set.</param>
		/// <param name="databits">Data Bits used.</param>
		/// <param name="stopbits">Stop Bits in the data stream.</param>
		public Comm(int port, int baudrate, String parity, int databits, int stopbits)
		{
			// Unlike the property setters, this constructor validates nothing: an unknown parity
			// letter falls back to no parity, unknown data bits to 8 and unknown stop bits to one.
			mintPort = port;
			mintBaudRate = baudrate;
			switch(parity)
			{
				case "E":
					mbytParity = EVENPARITY;
					break;
				case "M":
					mbytParity = MARKPARITY;
					break;
				case "O":
					mbytParity = ODDPARITY;
					break;
				case "S":
					mbytParity = SPACEPARITY;
					break;
				default:
					mbytParity = NOPARITY;
					break;
			}
			switch(databits)
			{
				case 5:
					mbytDataBits = DATABITS_5;
					break;
				case 6:
					mbytDataBits = DATABITS_6;
					break;
				case 7:
					mbytDataBits = DATABITS_7;
					break;
				default:
					mbytDataBits = DATABITS_8;
					break;
			}
			// Stop bits use the same 1, 2, 3 numbering as the StopBits property, where 2 selects
			// one and a half stop bits and 3 selects two.
			switch(stopbits)
			{
				case 2:
					mbytStopBits = STOPBITS_15;
					break;
				case 3:
					mbytStopBits = STOPBITS_20;
					break;
				default:
					mbytStopBits = STOPBITS_10;
					break;
			}
		}
		#endregion

		#region valueProperties
		/// <summary>
		/// Gets/Sets the BaudRate.
		/// </summary>
		public int BaudRate
		{
			get
			{
				return mintBaudRate;
			}
			set
			{
				// Only the listed standard rates are accepted; any other value throws and the
				// previous rate is kept.
				if(value == CBR_110 || value == CBR_300 || value == CBR_600 
					|| value == CBR_1200 || value == CBR_2400 || value == CBR_4800 
					|| value == CBR_9600 || value == CBR_14400 || value == CBR_19200 
					|| value == CBR_38400 || value == CBR_56000 || value == CBR_57600 
					|| value == CBR_115200 || value == CBR_128000 || value == CBR_256000)
					mintBaudRate = value;
				else
					throw new Exception("Invalid baud rate.");
			}
		}
		//======================================
		/// <summary>
		/// Gets the port handle.
		/// </summary>
		public int CommID
		{
			get
			{
				return mintHandle;
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the Comm Port.
		/// </summary>
		public int CommPort
		{
			get
			{
				return mintPort;
			}
			set
			{
				// The value is stored before the range check, so an out-of-range port number stays
				// set even though the setter throws.
				mintPort = value;
				if( mintPort < 1 || mintPort > 16)
					throw new Exception("Invalid port number");
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the number of data bits used.
		/// </summary>
		public int DataBits
		{
			get
			{
				// Returns 0 only if the stored code matches none of the known data bit codes.
				switch(mbytDataBits)
				{
					case DATABITS_5:
						return 5;
					case DATABITS_6:
						return 6;
					case DATABITS_7:
						return 7;
					case DATABITS_8:
						return 8;
				}
				return 0;
			}
			set
			{
				switch(value)
				{
					case 5:
						mbytDataBits = DATABITS_5;
						break;
					case 6:
						mbytDataBits = DATABITS_6;
						break;
					case 7:
						mbytDataBits = DATABITS_7;
						break;
					case 8:
						mbytDataBits = DATABITS_8;
						break;
					default:
						throw new Exception("Invalid number of data bits.");
				}
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the length of the input buffer.
		/// 0 = not set.
		/// </summary>
		public int InputLen
		{
			get
			{
				return mintRXBufferSize;
			}
			set
			{
				mintRXBufferSize = value;
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the legth of the output buffer.
		/// 0 = not set.
		/// </summary>
		public int OutputLen
		{
			get
			{
				return mintTXBufferSize;
			}
			set
			{
				mintTXBufferSize = value;
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the parity usage.
		/// </summary>
		public String Parity
		{
			get
			{
				String strPar = "";
				switch(mbytParity)
				{
					case EVENPARITY:
						strPar = "E";
						break;
					case MARKPARITY:
						strPar = "M";
						break;
					case NOPARITY:
						strPar = "N";
						break;
					case ODDPARITY:
						strPar = "O";
						break;
					case SPACEPARITY:
						strPar = "S";
						break;
				}
				return strPar;
			}
			set
			{
				// Only the first character is used, so "Even" is read as "E"; the match is
				// case-sensitive, so lowercase letters throw.
				if(value.Length > 1)
					value = value.Substring(0,1);
				switch(value)
				{
					case "E":
						mbytParity = EVENPARITY;
						break;
					case "M":
						mbytParity = MARKPARITY;
						break;
					case "N":
						mbytParity = NOPARITY;
						break;
					case "O":
						mbytParity = ODDPARITY;
						break;
					case "S":
						mbytParity = SPACEPARITY;
						break;
					default:
						throw new Exception("Invalid parity attribute.");
				}
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the port usage status.
		/// 
		/// If the port is closed then the port is opened.
		/// 
		/// If the port fails to open then the variable for
		/// the port handle no longer holds the valid handle
		/// and the function returns.
		/// </summary>
		public bool PortOpen
		{
			get
			{
				if(mintHandle == INVALID_HANDLE_VALUE)
					return false;
				else
					return true;
			}
			set
			{
				// Opening stores whatever Open returns, so a failed open leaves the handle invalid
				// and PortOpen then reads false.
				if(value == true)
				{
					mintHandle = Close(mintHandle);
					mintHandle = Open(	mintPort, mintBaudRate, mbytParity, mbytDataBits, 
									 	mbytStopBits, mintTXBufferSize, mintRXBufferSize, mintTimeout);
				}
				else
					mintHandle = Close(mintHandle);
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the number of Stop Bits
		/// </summary>
		public int StopBits
		{
			get
			{
				// The result is 1, 2 or 3, the same numbering the setter accepts, not the actual
				// stop bit count.
				switch(mbytStopBits)
				{
					case STOPBITS_10:
						return 1;
					case STOPBITS_15:
						return 2;
					case STOPBITS_20:
						return 3;
				}
				return 0;
			}
			set
			{
				switch(value)
				{
					case 1:
						mbytStopBits = STOPBITS_10;
						break;
					case 2:
						mbytStopBits = STOPBITS_15;
						break;
					case 3:
						mbytStopBits = STOPBITS_20;
						break;
					default:
						throw new Exception("Invalid number of stop bits.");
				}
			}
		}
		//======================================
		/// <summary>
		/// Gets/Sets the Timeout.
		/// </summary>
		public int Timeout
		{
			get
			{
				return mintTimeout;
			}
			set
			{
				mintTimeout = value;
			}
		}

		/// <summary>
		/// Returns the amount of bytes waiting to be read.
		/// </summary>
		public int BytesAvailable 
		{
			get 
			{
				if(PortOpen) 
				{
					// ClearCommError fills in the count of bytes waiting in the driver's receive
					// queue; its error flags are read and then ignored.
					COMSTAT comStat = new COMSTAT();
					int error = 0;
					ClearCommError(mintHandle, ref error, ref comStat);
					return comStat.cbInQue;
				}
				else 
				{
					return 0;
				}
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// Flushes the receive buffer.
		/// </summary>
		public void PurgeComm()
		{
			// Only the receive side is cleared here; Open clears both directions.
			Comm.PurgeComm(mintHandle, PURGE_RXCLEAR);
		}
		//======================================
		/// <summary>
		/// Function will do nothing (apparently needed to
		/// maintain original Comm.Open interface.
		/// </summary>
		public void FlushOut()
		{
			return;
		}
		//======================================
		/// <summary>
		/// Reads the current input buffer.
		/// </summary>
		public String Input()
		{
			return Input(0);
		}
		//======================================
		/// <summary>
		/// Reads the current input buffer.
		/// </summary>
		/// <param name="BytesToRead">Number of bytes to read.</param>
		public String Input(int BytesToRead)
		{
			String strRetVal = "";
			int retBytes;
			ASCIIEncoding enc = new ASCIIEncoding();
			int lngBytesRead = 0;
			// A count of 0 means read up to the configured receive buffer size, 512 bytes by
			// default.
			if(BytesToRead == 0)
				BytesToRead = mintRXBufferSize;
			if(mintHandle != INVALID_HANDLE_VALUE)
			{
				mbytRxBuffer = new byte[BytesToRead];
				OVERLAPPED unused = new OVERLAPPED();
				// ReadFile returns zero on failure; the port is then closed, so later reads and
				// writes do nothing until it is reopened.
				retBytes = ReadFile(mintHandle, mbytRxBuffer, BytesToRead, ref lngBytesRead, ref unused);
				if(retBytes == 0)
				{
					mintHandle = Close(mintHandle);
					throw new Exception("Error reading COM:" + mintPort.ToString());
				}
				else
					strRetVal = enc.GetString(mbytRxBuffer, 0, lngBytesRead);
			}
			return strRetVal;

		}
		//======================================
		/// <summary>
		/// Reads a byte from the input buffer.
		/// </summary>
		/// <param name="BytesRead">Number of bytes actually
		/// read by the function.</param>
		/// <returns>Byte read.</returns>
		public byte InputByte(ref int BytesRead)
		{
			// 0xFF is returned when the port is not open; BytesRead is left unchanged in that
			// case, so callers should set it to 0 before the call.
			byte retByte = 0xFF;
			int retVal;
			int BytesReadResult = 0;
			if(mintHandle != INVALID_HANDLE_VALUE)
			{
				mbytRxBuffer = new byte[1];
				OVERLAPPED unused = new OVERLAPPED();
				retVal = ReadFile(mintHandle, mbytRxBuffer, 1, ref BytesReadResult, ref unused);
				if(retVal == 0)
				{
					mintHandle = Close(mintHandle);
					throw new Exception("Error reading COM:" + mintPort.ToString());
				}
				else
					retByte = mbytRxBuffer[0];
				BytesRead = BytesReadResult;
			}
			return retByte;
		}
		//======================================
		/// <summary>
		/// Reads an array of bytes from the input buffer.
		/// </summary>
		/// <param name="BytesToRead">Number of bytes to read.</param>
		/// <param name="BytesRead">Number of bytes actually read.</param>
		/// <returns>Array of bytes read.</returns>
		public byte[] InputByteArray(int BytesToRead, ref int BytesRead)
		{
			byte[] retBytes = null;
			int retVal;
			int BytesReadResult = 0;
			if(mintHandle != INVALID_HANDLE_VALUE)
			{
				// The returned array is always BytesToRead long; only the first BytesRead entries
				// hold data.
				mbytRxBuffer = new byte[BytesToRead];
				OVERLAPPED unused = new OVERLAPPED();
				retVal = ReadFile(mintHandle, mbytRxBuffer, BytesToRead, ref BytesReadResult, ref unused);
				if(retVal == 0)
				{
					mintHandle = Close(mintHandle);
					throw new Exception("Error reading COM:" + mintPort.ToString());
				}
				else
					retBytes = mbytRxBuffer;
				BytesRead = BytesReadResult;
			}
			return retBytes;
		}
		//======================================
		/// <summary>
		/// Outputs a String to the port.
		/// Prior to outputting the string it is converted to an
		/// array of bytes.
		/// </summary>
		/// <param name="Value">String to write to the output.</param>
		public void Output(String Value)
		{
			int len = 0;
			ASCIIEncoding enc = new ASCIIEncoding();
			OVERLAPPED unused = new OVERLAPPED();
			unused.hEvent = 0;
			unused.Internal = 0;
			unused.InternalHigh = 0;
			unused.Offset = 0;
			unused.OffsetHigh = 0;
			if(mintHandle != INVALID_HANDLE_VALUE)
			{
				mbytTxBuffer = new byte[Value.Length];
				// ASCII encoding turns any character above 0x7F into '?', so each character always
				// becomes exactly one byte.
				mbytTxBuffer = enc.GetBytes(Value);
				WriteFile(mintHandle, mbytTxBuffer, mbytTxBuffer.Length, ref len, ref unused);
			}
		}
		//======================================
		/// <summary>
		/// Outputs an array of bytes to the port.
		/// </summary>
		/// <param name="Value">Byte array to be written out.</param>
		public void Output(byte[] Value)
		{
			int len = 0;
			OVERLAPPED unused = new OVERLAPPED();
			unused.hEvent = 0;
			unused.Internal = 0;
			unused.InternalHigh = 0;
			unused.Offset = 0;
			unused.OffsetHigh = 0;
			if(mintHandle != INVALID_HANDLE_VALUE)
			{
				// The caller's array is sent as is, without copying, and the call does not check
				// how many bytes were written.
				mbytTxBuffer = Value;
				WriteFile(mintHandle, mbytTxBuffer, mbytTxBuffer.Length, ref len, ref unused);
			}
		}
		//======================================
		/// <summary>
		/// Outputs a single byte to the output of the port.
		/// </summary>
		/// <param name="Value">Byte to be transmitted.</param>
		public void OutputByte(byte Value)
		{
			int len = 0;
			OVERLAPPED unused = new OVERLAPPED();
			unused.hEvent = 0;
			unused.Internal = 0;
			unused.InternalHigh = 0;
			unused.Offset = 0;
			unused.OffsetHigh = 0;
			if(mintHandle != INVALID_HANDLE_VALUE)
			{
				mbytTxBuffer = new byte[1];
				mbytTxBuffer[0] = Value;
				WriteFile(mintHandle, mbytTxBuffer, 1, ref len, ref unused);
			}
		}
		#endregion
		
		#region privateVariables
		//======================================
		// Stop Bit values
		private const byte STOPBITS_10						= 0x0;
		private const byte STOPBITS_15						= 0x1;
		private const byte STOPBITS_20						= 0x2;
		//======================================
		// Data Bit values
		private const byte DATABITS_5						= 0x5;
		private const byte DATABITS_6						= 0x6;
		private const byte DATABITS_7						= 0x7;
		private const byte DATABITS_8						= 0x8;
		//======================================
		// Parity values
		private const byte EVENPARITY						= 0x2;
		private const byte MARKPARITY						= 0x3;
		private const byte NOPARITY							= 0x0;
		private const byte ODDPARITY						= 0x1;
		private const byte SPACEPARITY						= 0x4;
		//======================================
		// Baud Rate values
		private const int CBR_110							= 110;
		private const int CBR_300							= 300;
		private const int CBR_600							= 600;
		private const int CBR_1200							= 1200;
		private const int CBR_2400							= 2400;
		private const int CBR_4800							= 4800;
		private const int CBR_9600							= 9600;
		private const int CBR_14400							= 14400;
		private const int CBR_19200							= 19200;
		private const int CBR_38400							= 38400;
		private const int CBR_56000							= 56000;
		private const int CBR_57600							= 57600;
		private const int CBR_115200						= 115200;
		private const int CBR_128000						= 128000;
		private const int CBR_256000						= 256000;
		//======================================

		//======================================
		// Win32 Constants
		private const int GENERIC_READ						= unchecked((int)0x80000000);
		private const int GENERIC_WRITE						= 0x40000000;
		private const int OPEN_EXISTING						= 3;
		/// <summary>
		/// This value marks a closed or failed port throughout the class, and PortOpen tests for
		/// it.
		/// </summary>
		private const int INVALID_HANDLE_VALUE				= -1;
		private const int EV_RXCHAR						= 0x0001;
		private const int PURGE_TXCLEAR						= 0x0004;
		private const int PURGE_RXCLEAR						= 0x0008;
		//======================================

		//======================================
		// Commport private variables
		private int mintHandle								= INVALID_HANDLE_VALUE;
		private int mintPort								= 1;
		private byte mbytDataBits							= DATABITS_8;
		private byte mbytStopBits							= STOPBITS_10;
		private byte mbytParity;
		/// <summary>
		/// Every port starts at 14400 baud, 8 data bits, no parity and one stop bit unless these
		/// are set first.
		/// </summary>
		private int mintBaudRate							= CBR_14400;
		private int mintTXBufferSize						= 512;
		private int mintRXBufferSize						= 512;
		/// <summary>
		/// The timeout is stored and passed to Open, but Open does not use it.
		/// </summary>
		private int mintTimeout								= 100;	// Default timeout of 100mS

		// memory buffer values		//
		private byte[] mbytTxBuffer;
		private byte[] mbytRxBuffer;
		#endregion

		#region structs
		//======================================
		// This structure controls if the 
		// comm timeout is enabled & set.
		//
		// Note: this is not used.
		private struct COMMTIMEOUTS
		{
			public int ReadIntervalTimeout;
			public int ReadTotalTimeoutMultiplier;
			public int ReadTotalTimeoutconstant;
			public int WriteTotalTimeoutMultiplier;
			public int WriteTotalTimeoutconstant;
		};
		//======================================
		private class OVERLAPPED
		{
			public int Internal;
			public int InternalHigh;
			public int Offset;
			public int OffsetHigh;
			public int hEvent;
		};
		//======================================
		private struct COMSTAT
		{
			/// <summary>
			/// The Win32 status flags are bit fields packed into one 32-bit word, so they are
			/// mapped here to a single int placed before the queue counts.
			/// </summary>
			public int allAbove;
			public int cbInQue;
			public int cbOutQue;
		};
		//======================================
		private struct DCB
		{
			public int DCBlength;
			public int BaudRate;
			// Holds the native bitfield word; the members below write their bits into it.
			public int Flags;
			public int fBinary { set { SetBits(0, 1, value); } }
			public int fParity { set { SetBits(1, 1, value); } }
			public int fOutxCtsFlow { set { SetBits(2, 1, value); } }
			public int fOutxDsrFlow { set { SetBits(3, 1, value); } }
			public int fDtrControl { set { SetBits(4, 2, value); } }
			public int fDsrSensitivity { set { SetBits(6, 1, value); } }
			public int fTXContinueOnXoff { set { SetBits(7, 1, value); } }
			public int fOutX { set { SetBits(8, 1, value); } }
			public int fInX { set { SetBits(9, 1, value); } }
			public int fErrorChar { set { SetBits(10, 1, value); } }
			public int fNull { set { SetBits(11, 1, value); } }
			public int fRtsControl { set { SetBits(12, 2, value); } }
			public int fAbortOnError { set { SetBits(14, 1, value); } }
			public int fDummy2 { set { SetBits(15, 17, value); } }
			public short wReserved;
			public short XonLim;
			public short XoffLim;
			public byte ByteSize;
			public byte Parity;
			public byte StopBits;
			public char XonChar;
			public char XoffChar;
			public char ErrorChar;
			public char EofChar;
			public char EvtChar;
			public short wReserved1;

			private void SetBits(int shift, int width, int value)
			{
				int mask = ((1 << width) - 1) << shift;
				Flags = (Flags & ~mask) | ((value << shift) & mask);
			}
		};
		#endregion
		#region dllCalls
		//======================================
		[DllImport("coredll.dll")]
		private static extern int GetCommState(int hCommDev, out DCB lpDCB);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int PurgeComm(int hFile, int dwFlags);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int SetCommState(int hFile, ref DCB lpDCB);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int SetCommTimeouts(int hFile, COMMTIMEOUTS lpCommTimeouts);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int SetupComm(int hFile, int dwInQueue, int dwOutQueue);
		//======================================
		[DllImport("coredll.dll")]
		private static extern bool ClearCommError(int hFile, ref int lpErrors, ref COMSTAT lpStat);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int CloseHandle(int hObject);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int CreateFile(string lpFileName, int dwDesiredAccess,
			int dwShareMode, int lpSecurityAttributes,
			int dwCreationDisposition, int dwFlagsAndAttributes,
			int hTemplateFile);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int ReadFile(
			int hFile, byte[] lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, ref OVERLAPPED lpOverlapped);
		//======================================
		[DllImport("coredll.dll")]
		private static extern int WriteFile(
			int hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, 
			ref int lpNumberOfBytesWritten, ref OVERLAPPED lpOverlapped);
		#endregion
		#region privateFunctions
		//======================================
		/// <summary>
		/// Function opens the port and the port is put in a
		/// binary blind mode (ie no data bits stripped , etc.)
		/// </summary>
		/// <param name="port">COM Port to open</param>
		/// <param name="baudrate">Baudrate for port.</param>
		/// <param name="parity">Parity</param>
		/// <param name="databits">Number of Data Bits</param>
		/// <param name="stopbits">Number of Stop Bits</param>
		/// <param name="txbuffersize">Size of Transmit Buffer</param>
		/// <param name="rxbuffersize">Size of Receive Buffer</param>
		/// <param name="timeout">Port Timeout (currently not implemented.</param>
		/// <returns>Returns the handle of the opened port else the
		/// invalid handle value (-1) if the port might not be opened.</returns>
		private int Open(int port, int baudrate,  byte parity, byte databits, 
			byte stopbits, int txbuffersize, int rxbuffersize, int timeout)
		{
			int tempHandle = INVALID_HANDLE_VALUE;
			if(port > 0)
			{
				if(tempHandle == INVALID_HANDLE_VALUE)
					Close(tempHandle);
				else
					return INVALID_HANDLE_VALUE;
					// The Windows CE device name needs the trailing colon, as in "COM1:". Share
					// mode 0 asks for exclusive access to the port.
					tempHandle = CreateFile("COM" + port.ToString() + ":", GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, 0, 0);
					if(tempHandle != INVALID_HANDLE_VALUE)
					{
						// Both queues are cleared before configuration so that no stale bytes from
						// an earlier session are read.
						PurgeComm(tempHandle, PURGE_TXCLEAR | PURGE_RXCLEAR);
						DCB dcb;
						// The current state is read first so that fields not set below keep the
						// driver's values.
						GetCommState(tempHandle, out dcb);
						dcb.fBinary = 1;  // binary vs ASCII
						dcb.fParity = 1;  //true
						dcb.fOutxCtsFlow = 0;  //false - default.
						dcb.fOutxDsrFlow = 0;  // but doesn't hurt to disable it.
						dcb.fDtrControl = 1;  // DTR is asserted at all times
						dcb.fDsrSensitivity = 0;  // false
						dcb.fTXContinueOnXoff = 1;
						dcb.fOutX = 0;  // false
						dcb.fInX = 0;  // false
						dcb.fErrorChar = 0;  // false
						dcb.fNull = 0;  // false
						dcb.fRtsControl = 1;
						dcb.fAbortOnError = 0;
						dcb.StopBits = stopbits; // set by user or set to default
						dcb.ByteSize = databits; // set by user or set to default
						dcb.Parity = parity; // set by user or set to default
						dcb.BaudRate = baudrate; // set by user or set to default
						dcb.XonChar = '1';

						SetCommState(tempHandle, ref dcb);
						// Queue sizes are set after SetCommState; the return codes of both calls
						// are not checked, so a rejected setting does not stop the open.
						SetupComm(tempHandle, rxbuffersize, txbuffersize);
					}
					else
						tempHandle = INVALID_HANDLE_VALUE;
			}
			else
				tempHandle = INVALID_HANDLE_VALUE;
			return tempHandle;
		}
		//======================================
		private int Close(int handle)
		{
			int CloseRetVal;
			if(handle != INVALID_HANDLE_VALUE)
			{
				CloseRetVal = CloseHandle(handle);
				if(CloseRetVal < 0)
					throw new Exception("Unable to close serial port.");
			}
			// Always returns the invalid value so callers can reset their handle by assigning the
			// result.
			return INVALID_HANDLE_VALUE;  //mintHandle doesn't point to a valid port
		}
		#endregion
	}
}
