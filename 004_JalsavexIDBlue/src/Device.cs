/*
 * Holds a Bluetooth device's display name and six-byte address, converting a colon-separated hex
 * string into bytes and back. Two devices count as equal when their first six address bytes match.
 * PropertyProfile is an XML-serializable set of reader settings kept as strings. Each of its
 * setters stores null for empty input; otherwise it parses the text only to reject bad values and
 * keeps the original text. SetToDefaults fills every setting through those same setters.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Policy;

using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue
{
    /// <summary>
    /// Provide the Device object.
    /// It is used to store the name and Bluetooth address of a device.
    /// </summary>
    public class Device
    {
        private string m_Name;
        /// <summary>
        /// Null until an address is given; AddressStr, Equals and GetHashCode all read this field.
        /// </summary>
        private byte[] m_Address;

        /// <summary>
        /// Initializes a new device.
        /// </summary>
        /// <param name="name">name of the device.</param>
        /// <param name="address">address of the device.</param>
        public Device(string name, byte[] address)
        {
            m_Name = name;
            // The array is copied, so later changes to the caller's array do not reach this
            // device. A null address leaves m_Address null.
            if (address != null)
            {
                m_Address = new byte[address.Length];
                Array.Copy(address, 0, m_Address, 0, m_Address.Length);
            }
        }

        /// <summary>
        /// Initializes a new device.
        /// </summary>
        /// <param name="name">name of the device.</param>
        /// <param name="address">address of the device seperate by ':'.</param>
        public Device(string name, string address)
        {
            m_Name = name;
            if (address != null)
            {
                // Chop off any trailing whitespace
                string addr = address.TrimEnd(new char[0]);

                // Splitting on ':' must give exactly six parts, so a string such as "0A:FF" is
                // rejected before any byte is parsed.
                string[] vals = addr.Split(new char[] { ':' });
                if (vals.Length != 6)
                    throw new FormatException("Bluetooth address is not in correct format.");
                // Each part is parsed as base 16, so "a" and "0A" both give 0x0A. Only
                // FormatException is rewrapped; a part above FF raises OverflowException, which
                // passes through unchanged.
                try
                {
                    m_Address = new byte[6];
                    for (int i = 0; i < vals.Length; i++)
                        m_Address[i] = Convert.ToByte(vals[i], 16);
                }
                catch (FormatException)
                {
                    throw new FormatException("Each value in address must be in hexadecimal.");
                }
            }
        }

        /// <summary>
        /// Leaves both name and address null.
        /// </summary>
        public Device()
        {

        }

        /// <summary>
        /// name of the device
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// address of the device.
        /// </summary>
        public byte[] Address
        {
            get { return m_Address; }
            // Stores the array itself without a copy, unlike the byte[] constructor, and accepts
            // any length or null.
            set { m_Address = value; }
        }

        /// <summary>
        /// Gets the string representation of the device address.
        /// </summary>
        public string AddressStr
        {
            get
            {
                // Returns null when no address is set. Otherwise each byte becomes two uppercase
                // hex digits joined by colons, so {0x0A, 0xFF} gives "0A:FF".
                if (m_Address != null)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_Address.Length; i++)
                    {
                        // ToString("X") writes no leading zero, so PadLeft turns the "A" of 0x0A
                        // into "0A".
                        sb.Append(m_Address[i].ToString("X").PadLeft(2, '0'));
                        if (i != m_Address.Length - 1)
                            sb.Append(":");
                    }
                    return sb.ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <returns>device information.</returns>
        public override string ToString()
        {
            // Builds "Name:<name> Address:<address>", writing (null) for whichever part is
            // missing.
            StringBuilder result = new StringBuilder();
            if (Name == null)
                result.Append("Name:(null)");
            else
                result.Append("Name:" + Name);
            result.Append(" ");
            if (AddressStr == null)
                result.Append("Address:(null)");
            else
                result.Append("Address:" + AddressStr);
            return result.ToString();
        }

        /// <summary>
        /// Compares only the first 6 address bytes, and accepts either a Device or a raw 6-byte
        /// array. This device's own Address must be non-null and at least 6 long. GetHashCode uses
        /// the same first 6 address bytes, so two equal devices hash the same.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is Device)
            {
                Device d = obj as Device;
                // A Device whose address is null or not exactly six bytes never compares equal,
                // even to a device holding the same address.
                if (d.Address == null)
                    return false;
                if (d.Address.Length != 6)
                    return false;
                for (int i = 0; i < 6; i++)
                {
                    // Bytes beyond six in this device's own address are not looked at, so a
                    // seven-byte address can still equal a six-byte one.
                    if (Address[i] != d.Address[i])
                        return false;
                }
                return true;
            }
            // A raw array must also be exactly six bytes long to match.
            if (obj is byte[])
            {
                byte[] addr = obj as byte[];
                if (addr == null)
                    return false;
                if (addr.Length != 6)
                    return false;
                for (int i = 0; i < 6; i++)
                {
                    if (Address[i] != addr[i])
                        return false;
                }
                return true;
            }
            // Any other type, and null, gives false.
            return false;
        }
        public override int GetHashCode()
        {
            // Folds at most the first six bytes as hash*31 + byte, starting from 0. For example,
            // {1, 2} gives 0*31+1 = 1, then 1*31+2 = 33. A null address hashes to 0.
            int hash = 0;
            if (m_Address != null)
            {
                for (int i = 0; i < m_Address.Length && i < 6; i++)
                    hash = (hash * 31) + m_Address[i];
            }
            return hash;
        }
    }

    /// <summary>
    /// Root element name of the serialized profile; each property below maps to an element of the
    /// same name.
    /// </summary>
    [XmlRootAttribute("IDBluePropertyProfile")]
    public class PropertyProfile
    {
        /// <summary>
        /// All settings are held as text, null when unset or set to an empty string.
        /// </summary>
        private string m_ConnectedMode;
        private string m_DisconnectedMode;
        private string m_DeviceTimeout;
        private string m_RfidTimeout;
        private string m_BluetoothTimeout;
        private string m_RfidProtocol;
        private string m_BuzzerEnabled, m_RequireTimestamp;
        private string m_ContinuousScan;
        private string m_DuplicateElimination;

        [XmlElement("ConnectedMode", typeof(System.String))]
        public string ConnectedMode
        {
            get { return this.m_ConnectedMode; }
            set
            {
                // Null and empty both store null, so an empty element reads back as null.
                if ((value == null) || (value.Length == 0))
                {
                    m_ConnectedMode = null;
                    return;
                }
                // Called with ignoreCase true and its result discarded, so it acts only as a
                // check; if it throws, the field keeps its previous value. The text is stored as
                // written, not in the enum's own spelling.
                CtxEnum.Parse(typeof(ConnectedOpMode), value, true);
                m_ConnectedMode = value;
            }
        }

        [XmlElement("DisconnectedMode", typeof(System.String))]
        public string DisconnectedMode
        {
            get { return this.m_DisconnectedMode; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_DisconnectedMode = null;
                    return;
                }
                // Same check as ConnectedMode, against DisconnectedOpMode.
                CtxEnum.Parse(typeof(DisconnectedOpMode), value, true);
                m_DisconnectedMode = value;
            }
        }

        [XmlElement("DeviceTimeout", typeof(System.String))]
        public string DeviceTimeout
        {
            get { return this.m_DeviceTimeout; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_DeviceTimeout = null;
                    return;
                }
                // Parsing as UInt16 limits the value to 0..65535. "-1" or "70000" throws
                // OverflowException and "abc" throws FormatException, leaving the old value in
                // place.
                Convert.ToUInt16(value);
                m_DeviceTimeout = value;
            }
        }

        [XmlElement("RfidTimeout", typeof(System.String))]
        public string RfidTimeout
        {
            get { return this.m_RfidTimeout; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_RfidTimeout = null;
                    return;
                }
                // Same 0..65535 check as DeviceTimeout.
                Convert.ToUInt16(value);
                m_RfidTimeout = value;
            }
        }

        [XmlElement("BluetoothTimeout", typeof(System.String))]
        public string BluetoothTimeout
        {
            get { return this.m_BluetoothTimeout; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_BluetoothTimeout = null;
                    return;
                }
                // For non-null text, UInt16.Parse gives the same range and exceptions as
                // Convert.ToUInt16.
                UInt16.Parse(value);
                m_BluetoothTimeout = value;
            }
        }

        [XmlElement("RfidProtocol", typeof(System.String))]
        public string RfidProtocol
        {
            get { return this.m_RfidProtocol; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_RfidProtocol = null;
                    return;
                }
                // Checked against RFIDProtocol; SetToDefaults stores the member name "ISO15693".
                CtxEnum.Parse(typeof(RFIDProtocol), value, true);
                m_RfidProtocol = value;
            }
        }

        [XmlElement("BuzzerEnabled", typeof(System.String))]
        public string BuzzerEnabled
        {
            get { return this.m_BuzzerEnabled; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_BuzzerEnabled = null;
                    return;
                }
                // Boolean.Parse accepts "True" or "False" in any case, so "true" passes but "1" or
                // "yes" throws FormatException.
                Boolean.Parse(value);
                m_BuzzerEnabled = value;
            }
        }

        [XmlElement("RequireTimestamp", typeof(System.String))]
        public string RequireTimestamp
        {
            get { return this.m_RequireTimestamp; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_RequireTimestamp = null;
                    return;
                }
                // Same true/false check as BuzzerEnabled.
                Boolean.Parse(value);
                m_RequireTimestamp = value;
            }
        }

        [XmlElement("ContinuousScan", typeof(System.String))]
        public string ContinuousScan
        {
            get { return this.m_ContinuousScan; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_ContinuousScan = null;
                    return;
                }
                Boolean.Parse(value);
                m_ContinuousScan = value;
            }
        }

        [XmlElement("DuplicateElimination", typeof(System.String))]
        public string DuplicateElimination
        {
            get { return this.m_DuplicateElimination; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    m_DuplicateElimination = null;
                    return;
                }
                // Checked as a 0..65535 integer; SetToDefaults stores "0".
                UInt16.Parse(value);
                m_DuplicateElimination = value;
            }
        }

        /// <summary>
        /// Sets every setting through its public setter, so each default passes the same checks as
        /// loaded values. Bools become "True" or "False", and enum values become their member
        /// names, such as "REACTIVE".
        /// </summary>
        public void SetToDefaults()
        {
            this.DeviceTimeout = "5";
            this.RfidTimeout = "4";
            this.RfidProtocol = RFIDProtocol.ISO15693.ToString();
            this.BuzzerEnabled = true.ToString();
            this.ConnectedMode = ConnectedOpMode.REACTIVE.ToString();
            this.DisconnectedMode = DisconnectedOpMode.TAG_VERIFY.ToString();
            this.BluetoothTimeout = 0.ToString();
            this.RequireTimestamp = true.ToString();
            this.ContinuousScan = false.ToString();
            this.DuplicateElimination = 0.ToString();
        }
    }
}
