/*
 * Holds a device settings profile that XmlSerializer can read and write under the
 * IDBluePropertyProfile root. Every setting is kept as a string: each setter treats null or empty
 * as unset and stores null. Otherwise it parses the text into its target type only as a check,
 * discards the result and stores the string as given. A failed parse throws out of the setter and
 * leaves the earlier value in place, so deserializing a bad element also fails. SetToDefaults goes
 * through the same setters.
 */
using System;
using System.Xml.Serialization;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Summary description for PropertyProfile.
	/// </summary>
	[XmlRoot("IDBluePropertyProfile")]
	public class PropertyProfile
	{		
		string m_ConnectedMode = null;
		[XmlElement("ConnectedMode", typeof(string))]
		public string ConnectedMode
		{
			get
			{
				return m_ConnectedMode;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_ConnectedMode = null;
				}
				else
				{
					// The parse result is unused; only whether the call completes decides if the
					// string is stored.
					CtxEnum.Parse(typeof(ConnectedOpMode), value, true);
					m_ConnectedMode = value;
				}
			}
		}
		string m_DisconnectedMode;
		[XmlElement("DisconnectedMode", typeof(string))]
		public string DisconnectedMode
		{
			get
			{
				return m_DisconnectedMode;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_DisconnectedMode = null;
				}
				else
				{
					CtxEnum.Parse(typeof(DisconnectedOpMode), value, true);
					m_DisconnectedMode = value;
				}
			}
		}
		string m_DeviceTimeout;
		[XmlElement("DeviceTimeout", typeof(string))]
		public string DeviceTimeout
		{
			get
			{
				return m_DeviceTimeout;
			}
			set
			{
				// Convert.ToUInt16 throws FormatException for non-numeric text and
				// OverflowException outside 0 to 65535, so "70000" is rejected before anything is
				// stored.
				if (value == null || value.Length == 0)
				{
					m_DeviceTimeout = null;
				}
				else
				{
					// will throw exception if not good all RFID devices
					// will currently use byte value.
					Convert.ToUInt16(value);
					m_DeviceTimeout = value;
				}
			}
		}
		string m_RfidTimeout;
		[XmlElement("RfidTimeout", typeof(string))]
		public string RfidTimeout
		{
			get
			{
				return m_RfidTimeout;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_RfidTimeout = null;
				}
				else
				{
					// will throw exception if not good all RFID devices
					// will currently use byte value.
					Convert.ToUInt16(value);
					m_RfidTimeout = value;
				}
			}
		}
		string m_BluetoothTimeout;
		[XmlElement("BluetoothTimeout", typeof(string))]
		public string BluetoothTimeout
		{
			get
			{
				return m_BluetoothTimeout;
			}
			set
			{
				// ushort.Parse gives the same 0 to 65535 check as Convert.ToUInt16 above, so "-1"
				// is rejected.
				if (value == null || value.Length == 0)
				{
					m_BluetoothTimeout = null;
				}
				else
				{
					// will throw exception if not good all RFID devices
					// will currently use byte value.
					ushort.Parse(value);
					m_BluetoothTimeout = value;
				}
			}
		}
		string m_RfidProtocol;
		[XmlElement("RfidProtocol", typeof(string))]
		public string RfidProtocol
		{
			get
			{
				return m_RfidProtocol;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_RfidProtocol = null;
				}
				else
				{
					CtxEnum.Parse(typeof(RFIDProtocol), value, true);
					m_RfidProtocol = value;
				}
			}
		}


		string m_BuzzerEnabled;
		[XmlElement("BuzzerEnabled", typeof(string))]
		public string BuzzerEnabled
		{
			get
			{
				return m_BuzzerEnabled;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_BuzzerEnabled = null;
				}
				else
				{
					// bool.Parse accepts True or False in any letter case, with surrounding
					// spaces, while "yes" or "1" throws.
					bool.Parse(value);
					m_BuzzerEnabled = value;
				}
			}
		}

		string m_RequireTimestamp;
		[XmlElement("RequireTimestamp", typeof(string))]
		public string RequireTimestamp
		{
			get
			{
				return m_RequireTimestamp;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_RequireTimestamp = null;
				}
				else
				{
					bool.Parse(value);
					m_RequireTimestamp = value;
				}
			}
		}

		string m_ContinuousScan;
		[XmlElement("ContinuousScan", typeof(string))]
		public string ContinuousScan
		{
			get
			{
				return m_ContinuousScan;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_ContinuousScan = null;
				}
				else
				{
					bool.Parse(value);
					m_ContinuousScan = value;
				}
			}
		}

		string m_DuplicateElimination;
		[XmlElement("DuplicateElimination", typeof(string))]
		public string DuplicateElimination
		{
			get
			{
				return m_DuplicateElimination;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					m_DuplicateElimination = null;
				}
				else
				{
					// will throw exception if not good all RFID devices
					// will currently use byte value.
					ushort.Parse(value);
					m_DuplicateElimination = value;
				}
			}
		}
		public void SetToDefaults()
		{
			// Each default passes its setter's check: numbers as decimal text, booleans as True or
			// False from ToString, and enum defaults as member names.
			DeviceTimeout = "5";
			RfidTimeout = "4";
			RfidProtocol = RFIDProtocol.ISO15693.ToString();
			BuzzerEnabled = true.ToString();
			ConnectedMode = ConnectedOpMode.REACTIVE.ToString();
			DisconnectedMode = DisconnectedOpMode.TAG_VERIFY.ToString();
			BluetoothTimeout = "0";
			RequireTimestamp = true.ToString();
			ContinuousScan = false.ToString();
			// Zero is stored as the text "0", which is distinct from the unset null.
			DuplicateElimination = "0";
		}
	}
}
