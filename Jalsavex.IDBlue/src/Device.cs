using System;
using System.Text;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Bluetooth Device (host device, not the idBLUE).
	/// </summary>
	public class Device
	{
		#region Fields
		// Device name.
		string m_Name;

		// Device address.
		byte[] m_Address;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct device.
		/// </summary>
		/// <param name="name">Device name.</param>
		/// <param name="address">Device address.</param>
		public Device(string name, byte[] address)
		{
			m_Name = name;

			// A null address leaves m_Address null, and Equals then returns false against every
			// object.
			if (address != null)
			{
				m_Address = new byte[address.Length];
				Array.Copy(address, 0, m_Address, 0, m_Address.Length);
			}
		}

		/// <summary>
		/// Construct device.
		/// </summary>
		/// <param name="name">Device name.</param>
		/// <param name="address">String like: xx:xx:xx:xx:xx:xx, where xx are hexadecimal values.</param>
		public Device(string name, string address)
		{
			m_Name = name;

			if (address != null)
			{
				// Only trailing whitespace is removed, so leading spaces stay in the first part,
				// where ToByte parses them or throws.
				string addr = address.TrimEnd();

				string[] splits = addr.Split(':');

				// Exactly six colon-separated parts are required, for example "00:1A:2B:3C:4D:5E".
				if (splits.Length != 6)
				{
					throw new System.FormatException("Bluetooth address is not in correct format.");
				}

				try
				{
					m_Address = new byte[6];
					for (int i=0; i<splits.Length; i++)
					{
						// Each part is parsed as base 16, so "1A" becomes 26; a value above FF
						// makes ToByte throw OverflowException, which the catch below does not
						// turn into FormatException.
						m_Address[i] = System.Convert.ToByte(splits[i], 16);
					}
				}
				catch (FormatException)
				{
					// Bad hex digits come out as FormatException with its own message.
					throw new System.FormatException("Each value in address must be in hexadecimal.");
				}
			}
		}

        /// <summary>
        /// Construct device.
        /// </summary>
        public Device() { }
		#endregion

		#region Properties
		/// <summary>
		/// The name of this bluetooth device.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// The address of this device.
		/// </summary>
		public byte[] Address
		{
			get { return m_Address; }
			// The setter keeps the caller's array without copying, unlike the constructors.
			set { m_Address = value; }
		}

		/// <summary>
		/// The Bluetooth address of this device.
		/// </summary>
		/// <value>null if Address not set</value>
		/// <returns>String formatted like: xx:xx:xx:xx:xx:xx, where xx are hexadecimal values.</returns>
		public string AddressStr
		{
			get 
			{ 
				if (m_Address != null)
				{
					StringBuilder sb = new StringBuilder();

					// Every byte is padded to two hex digits and joined with colons, so bytes 0,
					// 26 and 255 give "00:1A:FF".
					for (int i = 0; i < m_Address.Length; ++i)
					{
						sb.Append(m_Address[i].ToString("X").PadLeft(2, '0'));

						if (i != m_Address.Length - 1)
							sb.Append(":");
					}

					return sb.ToString(); 
				}
				else
					return null;
			}
		}
        #endregion

        /// <summary>
        /// Returns string: "Name:Name1 Address:00:00:00:00:00:00".
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString() 
        { 
            StringBuilder sb = new StringBuilder();

            if (Name == null)
                sb.Append("Name:(null)");
            else
                sb.Append("Name:" + Name);

            sb.Append(" ");

            if (AddressStr == null)
                sb.Append("Address:(null)");
            else
                sb.Append("Address:" + AddressStr);

            return sb.ToString();
        }

        /// <summary>
        /// Compares this device to another device or byte array.
        /// </summary>
        /// <param name="obj">Object or byte array to compare to.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Only the first six bytes of this address are compared, and both sides must hold at
            // least six; an address shorter than six is never equal to anything, itself included.
            if (Address == null || Address.Length < 6)
                return false;

            if (obj is Device)
            {                
                Device dev = obj as Device;

                if (dev.Address == null)
                    return false;

                if (dev.Address.Length != 6)
                    return false;

                for (int i = 0; i < 6; i++)
                {
                    if (Address[i] != dev.Address[i])
                        return false;
                }

                return true;
            }
            else if (obj is byte[])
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

            return false;
        }

        /// <summary>
        /// Hash code for this device.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // The hash code comes from the first six bytes of Address, the same bytes Equals
            // compares; an address Equals never matches falls back to the object's identity.
            if (Address == null || Address.Length < 6)
                return base.GetHashCode();

            int hash = 17;
            for (int i = 0; i < 6; i++)
                hash = hash * 31 + Address[i];

            return hash;
        }
	}
}
