using System;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Encapsulated IDBlue Status class returned from the GetIDBlueStatus
	/// method of the IDBlueDriver class.  The status returned contain four
	/// properties that relate to the  hardware and firmware versions of the
	/// device.
	/// </summary>
	public class IDBlueStatus
	{
		/// <summary>
		/// Battery Level
		/// </summary>
		private int m_BatteryLevel;
		public int BatteryLevel
		{
			get
			{
				return m_BatteryLevel;
			}
		}

		private System.Version m_FirmwareVersion;
		/// <summary>
		/// Firmware Version
		/// </summary>
		public System.Version FirmwareVersion
		{
			get
			{
				return m_FirmwareVersion;
			}
		}
		/// <summary>
		/// Write-only setters let the library fill the read-only public values.
		/// </summary>
		internal int _BatteryLevel
		{
			set
			{
				m_BatteryLevel = value;
			}
		}
		internal System.Version _FirmwareVersion
		{
			set
			{
				m_FirmwareVersion = value;
			}
		}
		private int m_HardwareVersion;
		/// <summary>
		/// Hardware Version
		/// </summary>
		public int HardwareVersion
		{
			get
			{
				return m_HardwareVersion;
			}
			// Unlike the other values, the hardware version is also writable from outside.
			set
			{
				m_HardwareVersion = value;
			}
		}
		internal int _HardwareVersion
		{
			set
			{
				m_HardwareVersion = value;
			}
		}
	}
}
