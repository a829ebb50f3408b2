/*
 * Holds one shared, in-memory copy of a reader device's settings and status, reached through the
 * Instance property. Each setting stores its value, marks its name dirty in a hashtable and raises
 * its own change event. Some setters reject out-of-range input by raising OnIllegalValue and
 * keeping the old value, while others throw ArgumentException on negatives. Callers ask which
 * settings changed with IsDirty or GetDirtyProperties and reset the flags with ClearDirtyBits.
 * Status values such as battery level, timestamp and versions raise events but are never tracked
 * as dirty.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Jalsavex.IDBlue; 
using System.Windows.Forms;


namespace Jalsavex.Manager.Data
{
	public class DeviceInfo
	{
		/// <summary>
		/// Single shared instance, created lazily by Instance; the protected constructor steers
		/// other code through that property.
		/// </summary>
		static DeviceInfo m_instance = null;

		/// <summary>
		/// Starts at the enum's zero value until DefaultSettings or a caller assigns a protocol.
		/// </summary>
		RFIDProtocol m_rfidprotocol = 0;
		ConnectedOpMode m_ConnectedMode = ConnectedOpMode.NORMAL;
		DisconnectedOpMode m_disConnectedMode = DisconnectedOpMode.TAG_VERIFY;

		// Device info
		DateTime m_datetime = DateTime.MinValue;
		string m_name = string.Empty;
		string m_pin = "0000";
		bool m_buzzerenabled = true;
		int m_batterylevel = 0;
		int m_bluetoothtimeout = 0;
		/// <summary>
		/// Field initial values bypass the setters, so a fresh instance reports no dirty properties
		/// even though these differ from zero.
		/// </summary>
		int m_devicetimeout = 5;
		int m_optimeout = 4;
		int m_continuousScanTimeout = 10;
		string m_firmwareversion = string.Empty;
		string m_hardwareversion = string.Empty;
		bool m_timestampRequired = false;
		bool m_ContinuousScanEnabled = false;
		int m_duplicateElimination = 0;
		int m_blockCount = 1;
		int m_blockIndex = 0;
		/// <summary>
		/// Four-byte block buffer by default; the BlockData setter replaces this reference with the
		/// caller's array rather than copying into it.
		/// </summary>
		byte[] m_blockData = new byte[4];

		/// <summary>
		/// Registers each tracked property name with a false dirty flag; IsDirty and
		/// GetDirtyProperties only know these names plus any name later passed to SetDirty.
		/// </summary>
		protected DeviceInfo()
		{
			properties = new Hashtable();
			properties.Add("Name", false);
			properties.Add("PIN", false);
			properties.Add("DeviceTimeout", false);
			properties.Add("RfidTimeout", false);
			properties.Add("RfidProtocol", false);
			properties.Add("BuzzerEnabled", false);
			properties.Add("ConnectedMode", false);
			properties.Add("DisconnectedMode", false);
			properties.Add("TimestampRequired", false);
			properties.Add("ContinuousScanEnabled", false);
			properties.Add("DuplicateElimination", false);
			properties.Add("BlockIndex", false);
			properties.Add("BlockData", false);
			properties.Add("BlockCount", false);
			properties.Add("ContinuousScanTimeout", false);
		}

		/// <summary>
		/// Assigns through the public setters, so these six settings are validated, marked dirty
		/// and announced; modes, scan, block and duplicate settings are left as they are.
		/// </summary>
		public void DefaultSettings()
		{
			Name = "IDBlue";
			PIN = "0000";
			DeviceTimeout = 5;
			RfidTimeout = 4;	
			RfidProtocol = RFIDProtocol.ISO15693;	
			BuzzerEnabled = true;	
		}

		public static DeviceInfo Instance
		{
			get
			{
				// Created on first access; the same object is returned on every later call.
				if(m_instance == null)
				{
					m_instance = new DeviceInfo();
				}
				return m_instance;
			}
		}

		public void ClearDirtyBits()
		{
			// Keys are copied out first because writing into the Hashtable while enumerating its
			// Keys collection invalidates the enumerator and throws.
			StringCollection keys = new StringCollection();

			foreach( string str in properties.Keys)
			{
				keys.Add(str);
			}

			foreach(string key in keys )
			{
				properties[ key ] = false; 
			}
		}

		public bool IsDirty(string propertyName)
		{
			// Unknown names return false instead of throwing.
			return properties.ContainsKey(propertyName) && (bool)properties[propertyName];
		}

		void SetDirty(string property)
		{
			// The indexer adds the name if it is not yet in the table, so any string passed here
			// becomes a tracked property.
			properties[property] = true;
		}

        public  string[] GetDirtyProperties()
        {
            ArrayList a  = new ArrayList( );

            // Hashtable enumeration order is unspecified, so the names come back in no particular
            // order.
            foreach( object key in properties.Keys)
            {
                if( (bool)properties[key] )
                {
                    a.Add(key);
                }
            }

            // Yields an empty array when nothing is dirty.
            return (string[])a.ToArray(typeof(string));
        }

		public string Name
		{
			get { return m_name; }
			set 
			{

				// Accepts 1 to 31 characters. Whether accepted or rejected, the property is still
				// marked dirty and NameChanged still fires.
				if( value != null && value.Length > 0 && value.Length < 32)
				{
					m_name = value; 
				}
				else
				{
					OnIllegalValue(this, new IllegalValueEventArgs("Illegal value for Bluetooth name."));
				}

				SetDirty("Name");
				if( NameChanged != null )
				{
					NameChanged(this, new EventArgs());
				}
			} 
		}

		public string PIN
		{
			get { return m_pin; }
			set 
			{ 
				// Accepts 4 to 16 characters, such as the default "0000".
				if( value != null && value.Length > 3 && value.Length <= 16)
				{
					m_pin = value;
				}
				else
				{
					OnIllegalValue(this, new IllegalValueEventArgs("Illegal value for Bluetooth PIN."));
				}

				SetDirty("PIN");
				if( PINChanged != null )
				{
					PINChanged(this, new EventArgs());
				}
			}
		}

		public int DeviceTimeout
		{
			get { return m_devicetimeout; }
			set 
			{ 
				// Any value below 256 is stored; unlike RfidTimeout there is no lower bound here.
				if( value < 256)
				{
					m_devicetimeout = value;
				}
				else
				{
					OnIllegalValue(this, new IllegalValueEventArgs("Illegal value for Device timeout."));
				}

				SetDirty("DeviceTimeout");
				if( DeviceTimeoutChanged != null )
				{
					DeviceTimeoutChanged(this, new EventArgs());
				}
			}
		}

		public int RfidTimeout
		{
			get { return m_optimeout; }
			set 
			{ 
				// Range 1 to 255; zero is rejected.
				if( value > 0 && value < 256)
				{
					m_optimeout = value;
				}
				else
				{
					OnIllegalValue(this, new IllegalValueEventArgs("Illegal value for RFID timeout."));
				}

				SetDirty("RfidTimeout");
				if( RfidTimeoutChanged != null )
				{
					RfidTimeoutChanged(this, new EventArgs());
				}
			}
		}

		public RFIDProtocol RfidProtocol 
		{
			get { return m_rfidprotocol; }
			set 
			{ 
				m_rfidprotocol = value;
				SetDirty("RfidProtocol");
				if( RfidProtocolChanged != null )
				{
					RfidProtocolChanged(this, new EventArgs());
				}

			}
		}

		public ConnectedOpMode ConnectedMode
		{
			get { return m_ConnectedMode; }
			set 
			{ 
				m_ConnectedMode = value; 
				SetDirty("ConnectedMode");

				// Changing the connected mode also flags block index, count and data as dirty, so
				// GetDirtyProperties reports them alongside the mode even if they were never
				// assigned.
				SetDirty("BlockIndex");
				SetDirty("BlockCount");
				SetDirty("BlockData");
				if( ConnectedModeChanged != null )
				{
					ConnectedModeChanged(this, new EventArgs());
				}
			}
		}

		public DisconnectedOpMode DisconnectedMode
		{
			get { return m_disConnectedMode; }
			set 
			{ 
				m_disConnectedMode = value;
				SetDirty("DisconnectedMode");
				if( DisconnectedModeChanged != null )
				{
					DisconnectedModeChanged(this, new EventArgs());
				}
			}
		}

		public int ContinuousScanTimeout
		{
			get { return m_continuousScanTimeout; }
			set 
			{ 
				m_continuousScanTimeout = value;
				SetDirty("ContinuousScanTimeout");
				if( ContinuousScanTimeoutChanged != null )
				{
					ContinuousScanTimeoutChanged(this, new EventArgs());
				}
			}
		}

		public bool BuzzerEnabled
		{
			get { return m_buzzerenabled; }
			set 
			{ 
				m_buzzerenabled = value;
				SetDirty("BuzzerEnabled");
				if( BuzzerEnabledChanged != null )
				{
					BuzzerEnabledChanged(this, new EventArgs());
				}
			}
		}

		public int BluetoothTimeout
		{
			get { return m_bluetoothtimeout; }
			set 
			{
				m_bluetoothtimeout = value;
				// BluetoothTimeout is not registered in the constructor, so its first assignment
				// adds it to the dirty table here.
				SetDirty("BluetoothTimeout");
				if( BluetoothTimeoutChanged != null )
				{
					BluetoothTimeoutChanged(this, new EventArgs());
				}
			}
		}

		public int BatteryLevel
		{
			get { return m_batterylevel; }
			set 
			{
			
				// Percent range 0 to 100; battery level is never marked dirty, only its event
				// fires.
				if( value >= 0 && value <= 100)		
				{
					m_batterylevel = value;
				}
				else
				{
					OnIllegalValue(this, new IllegalValueEventArgs("Illegal value for battery level."));
				}

				if( BatteryLevelChanged != null )
				{
					BatteryLevelChanged(this, new EventArgs());
				}
			}
		}
		
		public DateTime Timestamp
		{
			get { return m_datetime; }
			set 
			{ 
				// Timestamp and the two version strings below are stored and announced by events
				// but not dirty-tracked.
				m_datetime = value;
				if( DateTimeChanged != null )
				{
					DateTimeChanged(this, new EventArgs());
				}
			}
		}

		public string FirmwareVersion
		{
			get { return m_firmwareversion; }
			set 
			{ 
				m_firmwareversion = value;
				if( FirmwareVersionChanged != null )
				{
					FirmwareVersionChanged(this, new EventArgs());
				}
			}
		}

		public string HardwareVersion
		{
			get { return m_hardwareversion; }
			set 
			{ 
				m_hardwareversion = value;
				if( HardwareVersionChanged != null )
				{
					HardwareVersionChanged(this, new EventArgs());
				}
			}
		}

		public bool TimestampRequired
		{
			get { return m_timestampRequired; }
			set 
			{ 
				m_timestampRequired = value;
				SetDirty("TimestampRequired");
				if( TimestampRequiredChanged != null )
				{
					TimestampRequiredChanged(this, new EventArgs());
				}
			}
		}

		public bool ContinuousScanEnabled
		{
			get { return m_ContinuousScanEnabled; }
			set 
			{ 
				m_ContinuousScanEnabled = value;
				SetDirty("ContinuousScanEnabled");
				if( ContinuousScanEnabledChanged != null )
				{
					ContinuousScanEnabledChanged(this, new EventArgs());
				}
			}
		}

		public int DuplicateElimination
		{
			get { return m_duplicateElimination; }
			set 
			{
				if (value < 0)
					throw new ArgumentException("Value must be positive");

				// Rounds down to a multiple of 125: 380 % 125 = 5, so 375 is stored; anything from
				// 0 to 124 becomes 0. Negative input throws before anything is stored.
				int q = ( value % 125 );
				int multipleof125 = value - q;

				m_duplicateElimination = multipleof125;
				SetDirty("DuplicateElimination");
				if( DuplicateEliminationChanged != null )
				{
					DuplicateEliminationChanged(this, new EventArgs());
				}
			}
		}

		public int BlockCount
		{
			get { return m_blockCount; }
			set 
			{ 
				// Zero is accepted; a negative value throws and leaves the old value, dirty flag
				// and event untouched.
				if (value < 0)
					throw new ArgumentException("Value must be positive");

				m_blockCount = value;
				SetDirty("BlockCount");
				if( BlockCountChanged != null )
				{
					BlockCountChanged(this, new EventArgs());
				}
			}
		}

		public int BlockIndex
		{
			get { return m_blockIndex; }
			set 
			{ 
				if(value < 0)
					throw new ArgumentException("Value must be positive");

				m_blockIndex = value;
				SetDirty("BlockIndex");
				if( BlockIndexChanged != null )
				{
					BlockIndexChanged(this, new EventArgs());
				}
			}
		}

		public byte[] BlockData
		{
			get { return m_blockData; }
			set 
			{ 
				// Stores the caller's array itself, so later changes to that array show through
				// this property.
				m_blockData = value;
				SetDirty("BlockData");
				if( BlockDataChanged != null )
				{
					BlockDataChanged(this, new EventArgs());
				}
			}
		}

		public event EventHandler NameChanged;
		public event EventHandler PINChanged;
		public event EventHandler DeviceTimeoutChanged;
		public event EventHandler RfidTimeoutChanged;
		public event EventHandler RfidProtocolChanged;
		public event EventHandler BuzzerEnabledChanged;
		public event EventHandler ConnectedModeChanged;
		public event EventHandler DisconnectedModeChanged;
		public event EventHandler BluetoothTimeoutChanged;
		public event EventHandler BatteryLevelChanged;
		public event EventHandler DateTimeChanged;
		public event EventHandler FirmwareVersionChanged;
		public event EventHandler HardwareVersionChanged;
		public event EventHandler TimestampRequiredChanged;
		public event EventHandler ContinuousScanEnabledChanged;
		public event EventHandler DuplicateEliminationChanged;
		public event EventHandler BlockIndexChanged;
		public event EventHandler BlockCountChanged;
		public event EventHandler BlockDataChanged;
        /// <summary>
        /// Raised with IllegalValueEventArgs from the Name, PIN, DeviceTimeout, RfidTimeout and
        /// BatteryLevel setters; the message is read through the args' ToString.
        /// </summary>
        public event EventHandler OnIllegalValue;
		public event EventHandler ContinuousScanTimeoutChanged;

		/// <summary>
		/// Maps each tracked property name to a boxed bool dirty flag; IsDirty and
		/// GetDirtyProperties cast entries back to bool.
		/// </summary>
		Hashtable properties;
	}
}
