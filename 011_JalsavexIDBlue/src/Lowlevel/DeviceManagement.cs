using System.Threading;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Class for all the functions concerning device management
	/// </summary>
	public class DeviceManagement
	{
		private IDBlueDriver m_Driver;

		/// <summary>
		/// Internal constructor, you can't create these on your own
		/// </summary>
		internal DeviceManagement(IDBlueDriver drv)
		{
			m_Driver = drv ;
		}

		/// <summary>
		/// The function sets the sniff interval for the receiver
		/// </summary>
		/// <param name="min">Minimum allowed interval</param>
		/// <param name="max">Maximum allowed interval.</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode SetSniff(int min, int max)
		{
			// Both bounds must be at least 18; anything lower is rejected here and never reaches
			// the driver.
			if (min < 18 || max < 18) {
				return ErrorCode.CommandFailed;
			}

			// A minimum above the maximum is an empty range and is rejected. Equal values such as
			// 18 and 18 are allowed.
			if (min > max) {
				return ErrorCode.CommandFailed;
			}
			return m_Driver.SetSniff(min, max) ;
		}

		/// <summary>
		/// This function returns the currently allowed sniff interval.
		/// </summary>
		/// <param name="min">Currently minimally allowed interval</param>
		/// <param name="max">Currently maximally allowed interval.</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode GetSniff(out int min, out int max)
		{
			return m_Driver.GetSniff(out min, out max) ;
		}

		/// <summary>
		/// This function sets the current page scanning interval.
		/// </summary>
		/// <param name="pageScanInterval">This is the page scanning
		/// interval in 0.625 ms</param>
		/// <param name="pageScanWindow">This is the page scanning
		/// window in 0.625 ms unites</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode SetPageScan(int pageScanInterval, int pageScanWindow)
		{
			// Only the case where both values are zero is rejected. One zero with one nonzero
			// value is still passed on to the driver.
			if (pageScanInterval == 0 && pageScanWindow == 0) {
				return ErrorCode.CommandFailed;
			}

			return m_Driver.SetPageScan(pageScanInterval, pageScanWindow) ;
		}

		/// <summary>
		/// This function gets the current page scanning interval.
		/// </summary>
		/// <param name="pageScanInterval">This is the page scanning
		/// interval in 0.625 ms</param>
		/// <param name="pageScanWindow">This is the page scanning
		/// window in 0.625 ms</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode GetPageScan(out int pageScanInterval, out int
			pageScanWindow)
		{
			return m_Driver.GetPageScan(out pageScanInterval, out
				pageScanWindow);
		}

		/// <summary>
		/// This function sets the current inquiry scanning interval.
		/// </summary>
		/// <param name="inquiryScanInterval">This is the inquiry
		/// scanning interval in 0.625 ms</param>
		/// <param name="inquiryScanWindow">This is the inquiry scanning
		/// window in 0.625 ms</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode SetInquiryScan(int inquiryScanInterval, int
			inquiryScanWindow)
		{
			// As with page scan, the command is refused only when interval and window are both
			// zero.
			if (inquiryScanInterval == 0 && inquiryScanWindow == 0) {
				return ErrorCode.CommandFailed;
			}

			return m_Driver.SetInquiryScan(inquiryScanInterval,
				inquiryScanWindow) ;
		}

		/// <summary>
		/// This function gets the current inquiry scanning interval.
		/// </summary>
		/// <param name="inquiryScanInterval">This is the inquiry
		/// scanning interval in 0.625 ms</param>
		/// <param name="inquiryScanWindow">This is the inquiry scanning
		/// window in 0.625 ms</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode GetInquiryScan(out int inquiryScanInterval, out
			int inquiryScanWindow)
		{
			return m_Driver.GetInquiryScan(out inquiryScanInterval, out
				inquiryScanWindow) ;
		}

		/// <summary>
		/// This functions sets the name of the module.
		/// </summary>
		/// <param name="name">The name of the module</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode SetName(string name)
		{
			return m_Driver.StoreName(name) ;
		}

		/// <summary>
		/// This function gets the current name of the module.
		/// </summary>
		/// <param name="name">The name of the module</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode GetName(out string name)
		{
			return m_Driver.GetName(out name);
		}

		/// <summary>
		/// This function sets the current pin code that
		/// needs to be entered for pairing.
		/// </summary>
		/// <param name="pin">Pin code to be stored.</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode SetPinCode(string pin)
		{
			return m_Driver.StorePinCode(pin) ;
		}

		/// <summary>
		/// This function gets the current pin code that
		/// needs to be entered for pairing.
		/// </summary>
		/// <param name="pin">Pin code</param>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode GetPinCode(out string pin)
		{
			return m_Driver.GetPinCode(out pin) ;
		}

		/// <summary>
		/// This function puts the receiver into bootloader mode.
		/// </summary>
		/// <returns>Result code, ErrorCode.Success when the operation
		/// succeeds</returns>
		public ErrorCode EnterBootloaderMode()
		{
			// The request is sent first and confirmation is then polled on the connection
			// manager's flag, so the call blocks for up to about one second.
			m_Driver.EnterBootloaderMode();

			// Five tries with a 200 ms sleep each give a wait of at most about 1000 ms before
			// giving up.
			int nMaxTries = 5;
			int nTries = 0;
			while (!m_Driver.CManager.BootLoadModeEntered)
			{
				nTries++;

				Thread.Sleep(200);

				// On timeout the reader is told to leave bootloader mode, so that a failed entry
				// does not leave it half switched.
				if (nTries >= nMaxTries)
				{
					m_Driver.LeaveBootloaderMode();
					return ErrorCode.CommandFailed;
				}
			}

			return ErrorCode.Success;
		}

		/// <summary>
		/// This function tells the reader to leave the bootloader mode.
		/// This only makes sense when you have previously used the
		/// EnterBootloaderMode command.
		/// </summary>
		public void LeaveBootloaderMode()
		{
			// The comm buffer is flushed before leaving, so bytes left over from the bootloader
			// exchange are not read as normal responses afterwards.
			m_Driver.CManager.commInterface.Flush();
			m_Driver.LeaveBootloaderMode();
		}

		/// <summary>
		/// The number of bytes of data in the receive buffer. Should only
		/// be accessed when you are in the bootloader mode.
		/// </summary>
		public int BytesAvailable
		{
			get
			{
				return m_Driver.CManager.commInterface.BytesAvailable;
			}
		}

		/// <summary>
		/// Reads data from the module in bootloader mode.
		/// Only available in bootloader mode.
		/// </summary>
		/// <param name="bytes">The array to write to</param>
		/// <param name="count">The maximum number of bytes to read</param>
		/// <returns>The number of bytes read</returns>
		public int Read(byte[] bytes, int count)
		{
			// This reads the raw comm interface directly and bypasses command framing, which is
			// why it only makes sense in bootloader mode.
			return m_Driver.CManager.commInterface.Read(bytes, count);
		}

		/// <summary>
		/// Writes data to the module in bootloader mode.
		/// Only available in the bootloader mode.
		/// </summary>
		/// <param name="bytes">The bytes to write</param>
		public void Write(byte[] bytes)
		{
			m_Driver.CManager.commInterface.Write(bytes);
		}

		/// <summary>
		/// This function flushes the serial buffer. Only available when
		/// in bootloader mode.
		/// </summary>
		public void Flush()
		{
			m_Driver.CManager.commInterface.Flush();
		}
		/// <summary>
		/// Configuration access is passed straight to the driver. Unlike the sniff and scan
		/// setters, no values are checked here.
		/// </summary>
		public ErrorCode GetConfiguration(out Configuration conf)
		{
			return m_Driver.GetConfiguration(out conf);
		}

		public ErrorCode SetConfiguration(Configuration conf)
		{
			return m_Driver.SetConfiguration(conf);
		}
	}
}
