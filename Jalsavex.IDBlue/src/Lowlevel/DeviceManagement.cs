using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Provides access to the functions that change configuration on an IDBlue and methods to enter and exit 
	/// Bootloader mode.
	/// </summary>
	public class DeviceManagement 
	{
		IDBlueDriver m_Driver;

		internal DeviceManagement(IDBlueDriver drv)
		{
			m_Driver = drv;
		}
		
		/// <summary>
		/// Sets the sniff range for the Bluetooth module.
		/// </summary>
		/// <param name="min">New sniff minimum.</param>
		/// <param name="max">New sniff maximum.</param>
		/// <returns></returns>
		public ErrorCode SetSniff(int min, int max)
		{
			// Both bounds must be at least 18; anything lower is refused here without reaching the
			// device.
			if (min < 18 || max < 18)
			{
				return ErrorCode.CommandFailed;
			}

			// Rejects an inverted range; min equal to max passes, so 18,18 is accepted while 20,18
			// fails.
			if (min > max)
			{
				return ErrorCode.CommandFailed;
			}

			return m_Driver.SetSniff(min,max);
		}

		/// <summary>
		/// Gets the current sniff range for the Bluetooth module.
		/// </summary>
		/// <param name="min">Current sniff minimum.</param>
		/// <param name="max">Current sniff maximum.</param>
		/// <returns></returns>
		public ErrorCode GetSniff(out int min, out int max)
		{
			return m_Driver.GetSniff(out min, out max);
		}

		/// <summary>
		/// Sets the pagescan parameters for the Bluetooth module.
		/// </summary>
		/// <param name="pageScanInterval">New pagescan interval.</param>
		/// <param name="pageScanWindow">New pagescan window.</param>
		/// <returns></returns>
		public ErrorCode SetPageScan(int pageScanInterval, int pageScanWindow)
		{
			// Only the pair 0,0 is refused; a single zero such as 0,18 still goes to the driver.
			if (pageScanInterval == 0 && pageScanWindow == 0)
			{
				return ErrorCode.CommandFailed;
			}

			return m_Driver.SetPageScan(pageScanInterval, pageScanWindow);
		}

		/// <summary>
		/// Gets the current pagescan parameters for the Bluetooth module.
		/// </summary>
		/// <param name="pageScanInterval">Current pagescan interval.</param>
		/// <param name="pageScanWindow">Current pagescan window.</param>
		/// <returns></returns>
		public ErrorCode GetPageScan(out int pageScanInterval, out int pageScanWindow)
		{
			return m_Driver.GetPageScan(out pageScanInterval, out pageScanWindow);  
		}

		/// <summary>
		/// Sets the inquiry parameters for the Bluetooth module.
		/// </summary>
		/// <param name="inquiryScanInterval">New inquiry interval.</param>
		/// <param name="inquiryScanWindow">New inquriry window.</param>
		/// <returns></returns>
		public ErrorCode SetInquiryScan(int inquiryScanInterval, int inquiryScanWindow)
		{
			// Same rule as page scan: only both values zero is rejected locally.
			if (inquiryScanInterval == 0 && inquiryScanWindow == 0)
			{
				return ErrorCode.CommandFailed;
			}

			return m_Driver.SetInquiryScan(inquiryScanInterval, inquiryScanWindow);
		}

		/// <summary>
		/// Gets the current inquiry parameters for the Bluetooth module.
		/// </summary>
		/// <param name="inquiryScanInterval">Current inquiry interval.</param>
		/// <param name="inquiryScanWindow">Current inquiry window</param>
		/// <returns></returns>
		public ErrorCode GetInquiryScan(out int inquiryScanInterval, out int inquiryScanWindow)
		{
			return m_Driver.GetInquiryScan(out inquiryScanInterval, out inquiryScanWindow);	
		}

		/// <summary>
		/// Sets the bluetooth module name.
		/// </summary>
		/// <param name="name">New bluetooth module name.</param>
		/// <returns></returns>
		public ErrorCode SetName(string name)
		{
			return m_Driver.StoreName(name);
		}

		/// <summary>
		/// Gets the current Bluetooth module name.
		/// </summary>
		/// <param name="name">Current bluetooth module name.</param>
		/// <returns></returns>
		public ErrorCode GetName(out string name)
		{
			return m_Driver.GetName(out name);
		}

		/// <summary>
		/// Sets the Bluetooth module PinCode
		/// </summary>
		/// <param name="pin">New bluetooth module pin code.</param>
		/// <returns></returns>
		public ErrorCode SetPinCode(string pin)
		{		
			return m_Driver.StorePinCode(pin);
		}

		/// <summary>
		/// Gets the current Bluetooth module PinCode.
		/// </summary>
		/// <param name="pin">Current bluetooth module pin code.</param>
		/// <returns></returns>
		public ErrorCode GetPinCode(out string pin)
		{
			return m_Driver.GetPinCode(out pin);
		}

		/// <summary>
		/// Enters Bootloader Mode.
		/// </summary>
		/// <returns>Success or Failure.</returns>
		public ErrorCode EnterBootloaderMode()
		{
			// The request is sent first, then CManager.BootLoadModeEntered is polled until it
			// turns true.
			m_Driver.EnterBootloaderMode();
			// Five polls of 200 ms give roughly one second before giving up.
			int maxWaitCount = 5;
			int waitCounter = 0;

			while(!m_Driver.CManager.BootLoadModeEntered)
			{
				waitCounter++;
				System.Threading.Thread.Sleep(200);
				// On timeout the driver is told to leave bootloader mode again, so a failed entry
				// does not leave the device half switched.
				if(waitCounter >= maxWaitCount) 
				{
					m_Driver.LeaveBootloaderMode();
					return ErrorCode.CommandFailed;
				}
			}

			return ErrorCode.Success;
		}

		/// <summary>
		/// Leave the bootloader mode.
		/// </summary>
		public void LeaveBootloaderMode()
		{
			// Flushing before leaving discards pending raw bootloader bytes so they are not read
			// as command responses.
			m_Driver.CManager.commInterface.Flush();
			m_Driver.LeaveBootloaderMode();
		}

		/// <summary>
		/// Returns the number of bytes available on the Bluetooth connection.
		/// Only call when you have entered bootloader mode.
		/// </summary>
		/// <returns>Bytes available.</returns>
		public int BytesAvailable
		{
			// Reads straight from the comm interface and bypasses command framing, which is why it
			// belongs to bootloader use only.
			get {return m_Driver.CManager.commInterface.BytesAvailable;}
		}

		/// <summary>
		/// Reads count bytes from the Bluetooth connection and puts them in the supplied byte[].
		/// </summary>
		/// <param name="bytes">out bytes.</param>
		/// <param name="count">number of bytes to read.</param>
		/// <returns>Number of bytes read.</returns>
		public int Read(byte[] bytes, int count) 
		{
			// Returns the count actually read, which may be less than count; callers must use the
			// return value.
			return m_Driver.CManager.commInterface.Read(bytes, count);
		}

		/// <summary>
		/// Writes the given bytes to the Bluetooth connetion.
		/// </summary>
		/// <param name="bytes">Bytes to write.</param>
		public void Write(byte[] bytes) 
		{
			m_Driver.CManager.commInterface.Write(bytes);
		}

		/// <summary>
		/// Flushes the bluetooth connection.
		/// </summary>
		public void Flush() 
		{
			m_Driver.CManager.commInterface.Flush();
		}

		/// <summary>
		/// Gets the current configuration from the Bluetooth module.
		/// </summary>
		/// <param name="conf">conf.</param>
		/// <returns>ErrorCode.Success or ErrorCode.CommandFailed.</returns>
		public ErrorCode GetConfiguration(out Configuration conf)
		{
			return m_Driver.GetConfiguration(out conf);
		}

		/// <summary>
		/// Sets the configuration for the Bluetooth module.
		/// </summary>
		/// <param name="conf">Configuration to set.</param>
		/// <returns>ErrorCode.Success or ErrorCode.CommandFailed.</returns>
		public ErrorCode SetConfiguration(Configuration conf)
		{
			return m_Driver.SetConfiguration(conf);
		}
	}
}
