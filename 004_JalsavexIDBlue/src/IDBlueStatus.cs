/*
 * Holds device status values. Public getters read them, and internal write-only setters let
 * library code fill them in. HardwareVersion also has a public setter, so callers outside the
 * library can change it.
 */
using System;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Summary description for IDBlueStatus.
	/// </summary>
	public class IDBlueStatus
	{
		private int m_BatteryLevel;
		private Version m_FirmwareVersion;
		private int m_HardwareVersion;

		public int BatteryLevel { get { return this.m_BatteryLevel; } }
		public int HardwareVersion
		{
			get { return this.m_HardwareVersion; }
			set { this.m_HardwareVersion = value; }
		}

		public Version FirmwareVersion { get { return this.m_FirmwareVersion; } }

		internal int _BatteryLevel { set { this.m_BatteryLevel = value; } }
		internal Version _FirmwareVersion { set { this.m_FirmwareVersion = value; } }
		internal int _HardwareVersion { set { this.m_HardwareVersion = value; } }

	}
}
