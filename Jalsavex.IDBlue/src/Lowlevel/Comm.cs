/*
 * Wraps a Windows CE serial port through coredll calls. Settings live in fields that the
 * properties check, and setting PortOpen to true passes them to Open, which opens COMn:,
 * configures it and stores the native handle in mintHandle. A handle of -1 marks the port closed:
 * every read and write tests for it and does nothing, or returns a default, while closed. Settings
 * changed after opening take effect only on the next open. Reads block for at most Timeout
 * milliseconds in total, and a failed ReadFile closes the port before throwing.
 */
using System;

namespace Jalsavex.IDBlue.Lowlevel
{	
	internal class Comm
	{
		/// <summary>
		/// 0x80000000 does not fit in an int, so the unchecked cast keeps the bit pattern as a
		/// negative value; OR-ed with GENERIC_WRITE it forms the read/write access mask given to
		/// CreateFile.
		/// </summary>
		const int GENERIC_READ = unchecked((int)0x80000000);
		const int GENERIC_WRITE = (0x40000000);
		const int OPEN_EXISTING = 3;
		/// <summary>
		/// Close returns this value, and every I/O method compares mintHandle against it before
		/// touching the port.
		/// </summary>
		const int INVALID_HANDLE_VALUE = (-1);
		
		/// <summary>
		/// Open clears both queues with these flags, while the public PurgeComm clears only the
		/// receive queue.
		/// </summary>
		const int PURGE_TXCLEAR = 4;
		const int PURGE_RXCLEAR = 8;

		//Stop Bits
		const byte STOPBITS_10 = 0;
		const byte STOPBITS_15 = 1;
		const byte STOPBITS_20 = 2;

		//Data Bits
		const byte DATABITS_5 = 5;
		const byte DATABITS_6 = 6;
		const byte DATABITS_7 = 7;
		const byte DATABITS_8 = 8;

		//Parity Bits
		const byte EVENPARITY = 2;
		const byte MARKPARITY = 3;
		const byte NOPARITY = 0;
		const byte ODDPARITY = 1;
		const byte SPACEPARITY = 4;

		//Baud Rates
		const int CBR_110 = 110;
		const int CBR_300 = 300;
		const int CBR_600 = 600;
		const int CBR_1200 = 1200;
		const int CBR_2400 = 2400;
		const int CBR_4800 = 4800;
		const int CBR_9600 = 9600;
		const int CBR_14400 = 14400;
		const int CBR_19200 = 19200;
		const int CBR_38400 = 38400;
		const int CBR_56000 = 56000;
		const int CBR_57600 = 57600;
		const int CBR_115200 = 115200;
		const int CBR_128000 = 128000;
		const int CBR_256000 = 256000;

		// Event flags
		const int EV_RXCHAR = 0x0001;
		
		/// <summary>
		/// Managed mirror of the native DCB passed by reference to GetCommState and SetCommState;
		/// the write-only properties have no storage, so the marshalled layout is only the fields,
		/// whose order and sizes must match the native structure.
		/// </summary>
		struct DCB
		{
			public int DCBlength;
			public int BaudRate;
			// Holds the native bitfield word; the members below write their bits into it.
			public int Flags;
			/// <summary>
			/// Each setter writes its value into a bit range of Flags: fBinary is bit 0,
			/// fDtrControl bits 4-5, fRtsControl bits 12-13, and fDummy2 the top 17 bits.
			/// </summary>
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
			public byte XonChar;
			public byte XoffChar;
			public byte ErrorChar;
			public byte EofChar;
			public byte EvtChar;
			public short wReserved1;

			/// <summary>
			/// Replaces width bits starting at shift and leaves the rest of Flags intact, masking
			/// off value bits that do not fit. Example: fDtrControl = 1 gives mask 3 &lt;&lt; 4 =
			/// 0x30 and value 0x10, so bits 4-5 become 01; a value of 5 gives 0x50 &amp; 0x30 =
			/// 0x10, the same result.
			/// </summary>
			private void SetBits(int shift, int width, int value)
			{
				int mask = ((1 << width) - 1) << shift;
				Flags = (Flags & ~mask) | ((value << shift) & mask);
			}
		};

		struct COMMTIMEOUTS
		{
			public int ReadIntervalTimeout;
			public int ReadTotalTimeoutMultiplier;
			public int ReadTotalTimeoutconstant;
			public int WriteTotalTimeoutMultiplier;
			public int WriteTotalTimeoutconstant;
		};

		/// <summary>
		/// Filled by ClearCommError: allAbove holds the native status bitfield word, and cbInQue is
		/// the count of received bytes waiting, which BytesAvailable reports.
		/// </summary>
		struct COMSTAT
		{
			public int allAbove;
			public int cbInQue;
			public int cbOutQue;
		};

		/// <summary>
		/// Each I/O method creates a fresh zeroed instance per call; Open passes no flags to
		/// CreateFile, so reads and writes run synchronously.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		private class OVERLAPPED
		{
			public int Internal;
			public int InternalHigh;
			public int Offset;
			public int OffsetHigh;
			public int hEvent;
		};

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int GetCommState(int hCommDev, out DCB lpDCB);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int PurgeComm(int hFile, int dwFlags);
	
		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int SetCommState(int hFile, ref DCB lpDCB);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int SetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int SetupComm(int hFile, int dwInQueue, int dwOutQueue);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern bool ClearCommError(int hFile, ref int lpErrors, ref COMSTAT lpStat);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int CloseHandle(int hObject);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int CreateFile(string lpFileName, int dwDesiredAccess, int dwShareMode, int lpSecurityAttributes,
			int dwCreationDisposition, int dwFlagsAndAttributes, int hTemplateFile);
	
		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int ReadFile(int hFile, byte[] lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, 
			ref OVERLAPPED lpOverlapped);

		[System.Runtime.InteropServices.DllImport("coredll.dll")]
		private static extern int WriteFile(int hFile, byte[] lpBuffer, int nNumberOfBytesToWrite,ref int lpNumberOfBytesWritten, 
			ref OVERLAPPED lpOverlapped);	

		/// <summary>
		/// These fields are applied only when PortOpen is set to true, so a change made while the
		/// port is open needs a close and reopen.
		/// </summary>
		int mintHandle = INVALID_HANDLE_VALUE;
		int mintPort = 1;
		byte mbytParity = NOPARITY;
		byte mbytDataBits = DATABITS_8;
		byte mbytStopBits = STOPBITS_10;
		/// <summary>
		/// Only the standard rates listed are accepted; any other value throws and leaves the
		/// current rate unchanged.
		/// </summary>
		public int BaudRate
		{
			get {return mintBaudRate;}
			set
			{
				switch (value)
				{
					case 110:
					case 300:
					case 600:
					case 1200:
					case 2400:
					case 4800:
					case 9600:
					case 14400:
					case 19200:
					case 38400:
					case 56000:
					case 57600:
					case 115200:
					case 128000:
					case 256000:
						mintBaudRate = value;
						break;
					default:
						throw new System.Exception("Invalid baud rate.");
				}
			}
		}
		/// <summary>
		/// The raw native handle, or -1 while the port is closed.
		/// </summary>
		public int CommID
		{
			get {return mintHandle;}
		}

		/// <summary>
		/// Range 1 to 16; Open builds the device name from it, so 3 opens COM3:.
		/// </summary>
		public int CommPort
		{
			get {return mintPort;}
			set
			{	
				mintPort = value;
				if (mintPort<1 || mintPort>16)
				{
					throw new System.Exception("Invalid port number");
				}
			}
		}

		/// <summary>
		/// Native ByteSize equals the bit count, so both directions map 5-8 to themselves and the
		/// setter throws for anything else.
		/// </summary>
		public int DataBits
		{
			get 
			{
				int l_intRetVal=0;
				switch (mbytDataBits)
				{
					case DATABITS_5:
						l_intRetVal = 5;
						break;
					case DATABITS_6:
						l_intRetVal = 6;
						break;
					case DATABITS_7:
						l_intRetVal = 7;
						break;
					case DATABITS_8:
						l_intRetVal = 8;
						break;
				}
				return l_intRetVal;
			}
			set
			{
				int l_intVal = value;
				switch (l_intVal)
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
						throw new System.Exception("Invalid number of data bits.");
				}
			}
		}
		/// <summary>
		/// Receive queue size given to SetupComm at open, and the read length Input uses when asked
		/// for 0 bytes; no range is checked.
		/// </summary>
		public int InputLen
		{
			get {return mintRXBufferSize;}
			set {mintRXBufferSize = value;}
		}

		/// <summary>
		/// Transmit queue size given to SetupComm at open.
		/// </summary>
		public int OutputLen
		{
			get {return mintTXBufferSize;}
			set {mintTXBufferSize = value;}
		}

		/// <summary>
		/// One-letter codes E, M, N, O and S. The setter keeps only the first character and is
		/// case-sensitive, so "Odd" selects odd parity but "odd" throws, as does an empty string;
		/// null throws on the Length access.
		/// </summary>
		public string Parity
		{
			get 
			{
				string l_strRetVal="";
				switch (mbytParity)
				{
					case EVENPARITY:
						l_strRetVal = "E";
						break;
					case MARKPARITY:
						l_strRetVal = "M";
						break;
					case NOPARITY:
						l_strRetVal = "N";
						break;
					case ODDPARITY:
						l_strRetVal = "O";
						break;
					case SPACEPARITY:
						l_strRetVal = "S";
						break;
				}
				return l_strRetVal;
			}
			set
			{
				if (value.Length > 1) value = value.Substring(0,1);
				switch (value)
				{
					case "E": // Even
						mbytParity = EVENPARITY;
						break;
					case "M": // Mark
						mbytParity = MARKPARITY;
						break;
					case "N": // No Parity
						mbytParity = NOPARITY;
						break;
					case "O": // Odd
						mbytParity = ODDPARITY;
						break;
					case "S": // Space
						mbytParity = SPACEPARITY;
						break;
					default:
						throw new System.Exception("Invalid parity attribute.");
				}
			}
		}

		/// <summary>
		/// Open returns -1 when the port number is not positive or CreateFile fails, so read
		/// PortOpen back after setting it to true; setting false closes the handle and stores -1.
		/// </summary>
		public bool PortOpen
		{
			get 
			{
				if (mintHandle == INVALID_HANDLE_VALUE) 
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			set
			{
				if (value) 
				{
					mintHandle = Open(mintPort, mintBaudRate, mbytParity, mbytDataBits, mbytStopBits, 
						mintTXBufferSize, mintRXBufferSize, mintTimeout);
				}
				else
				{
					mintHandle = Close(mintHandle);
				}
			}
		}

		/// <summary>
		/// Uses 1, 2 and 3 as codes for the native values 0, 1 and 2, which mean one, one and a
		/// half and two stop bits; so StopBits = 2 selects 1.5 stop bits and 3 selects two.
		/// </summary>
		public int StopBits
		{
			get 
			{
				int l_intRetVal=0;
				switch (mbytStopBits)
				{
					case STOPBITS_10:
						l_intRetVal = 1;
						break;
					case STOPBITS_15:
						l_intRetVal = 2;
						break;
					case STOPBITS_20:
						l_intRetVal = 3; 
						break;
				}
				return l_intRetVal;
			}
			set
			{
				int l_intVal = value;
				switch (l_intVal)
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
						throw new System.Exception("Invalid number of stop bits.");
				}
			}
		}
		
		/// <summary>
		/// Total read timeout in milliseconds, applied at open as ReadTotalTimeoutconstant.
		/// </summary>
		public int Timeout
		{
			get {return mintTimeout;}
			set {mintTimeout = value;}
		}
		/// <summary>
		/// Queries the driver through ClearCommError, which also clears any pending line-error
		/// state whose flags are discarded here; returns 0 while closed.
		/// </summary>
		public int BytesAvailable
		{
			get
			{
				int temp=0;
				if (PortOpen) 
				{
					COMSTAT cs = new COMSTAT();
					ClearCommError(mintHandle, ref temp, ref cs);
					return cs.cbInQue;
				}
				return 0;
			}
		}

		/// <summary>
		/// Each read assigns a new array, so an array returned by an earlier read is not
		/// overwritten by later ones.
		/// </summary>
		private byte[] mbytTxBuffer;
		private byte[] mbytRxBuffer;

		/// <summary>
		/// Defaults are 14400 baud, 512-byte queues and a 100 ms read timeout.
		/// </summary>
		private int mintBaudRate = CBR_14400;
		private int mintTXBufferSize = 512;
		private int mintRXBufferSize = 512;
		private int mintTimeout = 100;

		// Public ///////////////////////////////////////////////////////////////////
		//
		// Default constructor. //
		public Comm()
		{
		}

		// Set the port settings through the constructor. //
		public Comm(int port, int baudrate, string parity, int databits, int stopbits)
		{
			// Port and baud rate are stored without the property checks, and unknown parity,
			// data-bit and stop-bit values fall back to N, 8 and one stop bit instead of throwing;
			// the port is not opened here.
			mintPort = port;
			mintBaudRate = baudrate;
			switch (parity)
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
			
			switch (databits)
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
			switch (stopbits)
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

		// Output a string of characters to the port. //
		public void Output(string Value)
		{
			// Encodes with ASCII, so characters above 127 are sent as '?'; nothing is sent while
			// the port is closed, and the count actually written is not reported.
			int numBytes=0;
			OVERLAPPED AFX_OV_Write = new OVERLAPPED();
			System.Text.ASCIIEncoding l_enc = new System.Text.ASCIIEncoding();

			AFX_OV_Write.hEvent = 0;
			AFX_OV_Write.Internal = 0;
			AFX_OV_Write.InternalHigh = 0;
			AFX_OV_Write.Offset = 0;
			AFX_OV_Write.OffsetHigh = 0;

			if (mintHandle!=INVALID_HANDLE_VALUE) 
			{
				mbytTxBuffer = new byte[Value.Length];
				mbytTxBuffer = l_enc.GetBytes(Value);
				WriteFile(mintHandle, mbytTxBuffer, mbytTxBuffer.Length, ref numBytes, ref AFX_OV_Write);
			}
		}

		public void Output(byte[] Value)
		{
			int numBytes=0;
			OVERLAPPED AFX_OV_Write = new OVERLAPPED();

			AFX_OV_Write.hEvent = 0;
			AFX_OV_Write.Internal = 0;
			AFX_OV_Write.InternalHigh = 0;
			AFX_OV_Write.Offset = 0;
			AFX_OV_Write.OffsetHigh = 0;

			if (mintHandle!=INVALID_HANDLE_VALUE) 
			{
				// Keeps a reference to the caller's array rather than a copy.
				mbytTxBuffer = Value;
				WriteFile(mintHandle, mbytTxBuffer, mbytTxBuffer.Length, ref numBytes, ref AFX_OV_Write);
			}
		}

		public void OutputByte(byte Value)
		{
			int numBytes=0;
			OVERLAPPED AFX_OV_Write = new OVERLAPPED();

			AFX_OV_Write.hEvent = 0;
			AFX_OV_Write.Internal = 0;
			AFX_OV_Write.InternalHigh = 0;
			AFX_OV_Write.Offset = 0;
			AFX_OV_Write.OffsetHigh = 0;

			if (mintHandle!=INVALID_HANDLE_VALUE) 
			{
				mbytTxBuffer = new byte[1];
				mbytTxBuffer[0] = Value;
				WriteFile(mintHandle, mbytTxBuffer, 1, ref numBytes, ref AFX_OV_Write);
			}
		}

		// Open the port according to current settings. //
		int Open(int port, int baudrate, byte parity, byte databits, byte stopbits, int txbuffersize, int rxbuffersize, int timeout)
		{
			// Open first closes any handle this instance already holds, so setting PortOpen to
			// true twice reopens the port.
			int l_intHandle=INVALID_HANDLE_VALUE;
			if (port>0)
			{
				if (l_intHandle==INVALID_HANDLE_VALUE) 
				{
					mintHandle = Close(mintHandle);
				} 
				else 
				{
					return INVALID_HANDLE_VALUE;
				}
				// Share mode 0 opens the port exclusively; the name has the form COMn: with a
				// trailing colon.
				l_intHandle = CreateFile("COM" + port.ToString()+ ":", GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, 0, 0);
				if (l_intHandle != INVALID_HANDLE_VALUE) 
				{
					PurgeComm(l_intHandle, PURGE_TXCLEAR | PURGE_RXCLEAR);

					DCB l_DeviceControlBlock;
			
					// Starts from the driver's current settings, so DCB fields not assigned below
					// keep their values.
					GetCommState(l_intHandle, out l_DeviceControlBlock);
			
					// Binary mode with parity checking, no CTS/DSR or XON/XOFF flow control, and
					// DTR and RTS both held on (control value 1) while open.
					l_DeviceControlBlock.fBinary = 1;
					l_DeviceControlBlock.fParity = 1;
					l_DeviceControlBlock.fOutxCtsFlow = 0;
					l_DeviceControlBlock.fOutxDsrFlow = 0;
					l_DeviceControlBlock.fDtrControl = 1;
					l_DeviceControlBlock.fDsrSensitivity = 0;
					l_DeviceControlBlock.fTXContinueOnXoff = 1;
					l_DeviceControlBlock.fOutX = 0;
					l_DeviceControlBlock.fInX = 0;
					l_DeviceControlBlock.fErrorChar = 0;
					l_DeviceControlBlock.fNull = 0;
					l_DeviceControlBlock.fRtsControl = 1;
					l_DeviceControlBlock.fAbortOnError = 0;
					l_DeviceControlBlock.StopBits = stopbits;
					l_DeviceControlBlock.ByteSize = databits;
					l_DeviceControlBlock.Parity = parity;
					l_DeviceControlBlock.BaudRate = baudrate;
					l_DeviceControlBlock.XonChar = (byte)'1';
					SetCommState(l_intHandle, ref l_DeviceControlBlock);
					// SetupComm takes the receive size first, the reverse of Open's parameter
					// order.
					SetupComm(l_intHandle, rxbuffersize, txbuffersize);
					// The other timeout fields stay zero: under Windows serial timeout rules a
					// read then waits at most timeout ms in total and returns whatever has
					// arrived, possibly nothing, and writes have no timeout.
					COMMTIMEOUTS l_Timeouts = new COMMTIMEOUTS();
					l_Timeouts.ReadTotalTimeoutconstant = timeout;
					SetCommTimeouts(l_intHandle, ref l_Timeouts);
				}
				else
				{
					l_intHandle = INVALID_HANDLE_VALUE;
				}
			} 
			else 
			{
				l_intHandle = INVALID_HANDLE_VALUE;
			}
			return l_intHandle;
		}

		public void PurgeComm()
		{
			// Calls the two-argument native overload; unread received bytes are dropped and the
			// transmit queue is left alone.
			PurgeComm(mintHandle, PURGE_RXCLEAR);
		}

		public void FlushOut()
		{
		}

		// Close the port. //
		int Close(int handle)
		{
			// Always returns -1, so callers assign the result straight back to mintHandle; passing
			// -1 does nothing.
			if (handle != INVALID_HANDLE_VALUE) 
			{
				int wasClosed = CloseHandle(handle);
				if (wasClosed<0) 
				{
                    throw new System.Exception("Unable to close serial port.");
				}
			}
			return INVALID_HANDLE_VALUE;
		}

		// Input a string of all characters from the port. //
		public string Input()
		{
			// 0 means read up to InputLen bytes.
			return Input(0);
		}

		/// <summary>
		/// One blocking ReadFile bounded by Timeout; if the timeout expires first, fewer bytes or
		/// an empty string come back. Returns an empty string while closed.
		/// </summary>
		public string Input(int BytesToRead)
		{
			string l_Result = "";
			int     numBytes=0;
			OVERLAPPED AFX_OV_Read = new OVERLAPPED();
			int temp=0;
			System.Text.ASCIIEncoding l_enc = new System.Text.ASCIIEncoding();

			if (BytesToRead==0)
			{
				BytesToRead = mintRXBufferSize;
			}
			if (mintHandle!=INVALID_HANDLE_VALUE) 
			{
				mbytRxBuffer = new byte[BytesToRead];
				numBytes = 0;
				AFX_OV_Read = new OVERLAPPED();
				temp = ReadFile(mintHandle, mbytRxBuffer, BytesToRead, ref numBytes, ref AFX_OV_Read);

				// A failed read closes the port before throwing, so PortOpen is false afterwards
				// and the caller must reopen.
				if (temp==0) 
				{
					mintHandle = Close(mintHandle);
					throw new System.Exception("Error reading COM:" + mintPort.ToString());
				}
				// Only the numBytes characters the read filled are decoded.
				l_Result = l_enc.GetString(mbytRxBuffer, 0, numBytes);
			}
			return l_Result;
		}

		/// <summary>
		/// Returns 255 while closed, leaving BytesRead unchanged. On a timeout with nothing read it
		/// returns 0 from the fresh buffer and sets BytesRead to 0, so only BytesRead tells a real
		/// byte from none.
		/// </summary>
		public byte InputByte(ref int BytesRead)
		{
			byte l_Result = 255;
			int     numBytes=0;
			OVERLAPPED AFX_OV_Read = new OVERLAPPED();
			int temp=0;
		
			if (mintHandle!=INVALID_HANDLE_VALUE) 
			{
				mbytRxBuffer = new byte[1];
				numBytes = 0;
				AFX_OV_Read = new OVERLAPPED();
				temp = ReadFile(mintHandle, mbytRxBuffer, 1, ref numBytes, ref AFX_OV_Read);

				if (temp==0) 
				{
					mintHandle = Close(mintHandle);
					throw new System.Exception("Error reading COM:" + mintPort.ToString());
				}
				l_Result = mbytRxBuffer[0];
				BytesRead = numBytes;
			}
			return l_Result;
		}

		/// <summary>
		/// Returns the whole BytesToRead-long array, of which only the first BytesRead bytes are
		/// valid; returns null while closed, with BytesRead unchanged.
		/// </summary>
		public byte[] InputByteArray(int BytesToRead, ref int BytesRead)
		{
			byte[] l_bytRetArr = null;
			int     numBytes=0;
			OVERLAPPED AFX_OV_Read = new OVERLAPPED();
			int temp=0;
		
			if (mintHandle!=INVALID_HANDLE_VALUE) 
			{
				mbytRxBuffer = new byte[BytesToRead];
				numBytes = 0;
				AFX_OV_Read = new OVERLAPPED();
				temp = ReadFile(mintHandle, mbytRxBuffer, BytesToRead, ref numBytes, ref AFX_OV_Read);

				if (temp==0) 
				{
					mintHandle = Close(mintHandle);
					throw new System.Exception("Error reading COM:" + mintPort.ToString());
				}
				l_bytRetArr = mbytRxBuffer;
				BytesRead = numBytes;
			}
			return l_bytRetArr;
		}
	}
}
