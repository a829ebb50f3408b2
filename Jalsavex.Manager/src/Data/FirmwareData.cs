/*
 * Defines XML-serializable data: a list of known devices, each identified by its BDAddr, and a
 * firmware image with its hardware and version numbers. The device list keeps devices in a plain
 * array that AddDevice and RemoveDevice replace with a rebuilt copy, and those methods and Clear
 * raise OnItemsChanged on each call. Contains and both mutators rely on
 * IDBlueDeviceListDevice.Equals, which compares only BDAddr, so two entries with the same address
 * but different names count as one device.
 */
using System;
using System.Xml.Serialization;

namespace Jalsavex.Manager.Data
{
    /// <summary>
    /// Serializes as an IDBlueDeviceList root element with no namespace.
    /// </summary>
    [XmlRootAttribute("IDBlueDeviceList", Namespace="", IsNullable=false)]
	public class IDBlueDeviceList
	{
        public event EventHandler OnItemsChanged;

        /// <summary>
        /// A device whose BDAddr is already listed is ignored. Each add builds a new array one
        /// element longer. OnItemsChanged fires even when nothing was added.
        /// </summary>
        public void AddDevice(IDBlueDeviceListDevice device)
        {
            if(device != null && !Contains(device))
            {
                int count = 0;
                if(Items != null)
                {
                    count = Items.Length;
                }
                
                IDBlueDeviceListDevice[] devices = new IDBlueDeviceListDevice[count + 1];
                if(Items != null)
                    Items.CopyTo(devices, 0);

                devices[count] = device;

                Items = devices;
            }

            if(OnItemsChanged != null)
                OnItemsChanged(this, new EventArgs());
        }    
        public void RemoveDevice(IDBlueDeviceListDevice device)
        {
            // Contains is checked first, so null or an unlisted device leaves Items untouched, and
            // a null Items never reaches the loop because Contains returns false then.
            if(device != null && Contains(device))
            {
                int index = 0;
                bool found = false;
                // The break skips the loop's index++, so index stays at the matching position; a
                // match at position 2 of 5 leaves index 2.
                for(index = 0; index < Items.Length && !found; index++)
                {
                    if(Items[index].Equals(device))
                    {
                        found = true;
                        break;
                    }
                }

                if(found)
                {
                    int count = Items.Length;

                    // Copies the entries before and after index into an array one shorter:
                    // removing position 2 of 5 copies 0 and 1, then 3 and 4. Removing the only
                    // device leaves an empty array, not null.
                    IDBlueDeviceListDevice[] newDevices = new IDBlueDeviceListDevice[count - 1];

                    int i = 0;
                    int j = 0;
                    for(i = 0; i < index; i++ )
                    {
                       newDevices[j] = Items[i]; 
                       j++;
                    }

                    for(i = index + 1; i < count; i++ )
                    {
                       newDevices[j] = Items[i]; 
                       j++;
                    }

                    Items = newDevices;
                }
            }
            if(OnItemsChanged != null)
                OnItemsChanged(this, new EventArgs());
        }

        public void Clear()     
        {
            // Sets Items to null rather than an empty array, so ListViewItems then returns null
            // and the next AddDevice starts a fresh one-element array.
            Items = null;
            if(OnItemsChanged != null)
                OnItemsChanged(this, new EventArgs());
        }

        public bool Contains(IDBlueDeviceListDevice device)
        {
            bool retVal = false;
            if(Items != null)
            {
                foreach(IDBlueDeviceListDevice curDevice in Items)
                {
                    if(curDevice.Equals(device))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Not serialized; rebuilt on each read with one row per device, Name in the first column
        /// and BDAddr in the second.
        /// </summary>
        [XmlIgnoreAttribute]
        public System.Windows.Forms.ListViewItem[] ListViewItems
        {
            get
            {
                System.Windows.Forms.ListViewItem[] retVal = null;
                if(Items != null)
                {
                    int count = Items.Length;
                    retVal = new System.Windows.Forms.ListViewItem[count];
                    for(int i = 0; i < count; i++ )
                    {
                        IDBlueDeviceListDevice curDevice = (IDBlueDeviceListDevice)Items[i];
                        retVal[i] = new System.Windows.Forms.ListViewItem(new string[]{curDevice.Name, curDevice.BDAddr});
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Each device is written as a repeated Device element directly under the root, without a
        /// wrapping element.
        /// </summary>
        [XmlElementAttribute("Device")]
        public IDBlueDeviceListDevice[] Items;
	}

    public class IDBlueDeviceListDevice
    {
        [XmlElementAttribute("Name")]
        public string Name;
        [XmlElementAttribute("BDAddr")]
        public string BDAddr;

        /// <summary>
        /// Compares addresses only; obj is cast directly to IDBlueDeviceListDevice before reading
        /// its BDAddr.
        /// </summary>
        public override bool Equals(object obj) 
        {
            return this.BDAddr.Equals(((IDBlueDeviceListDevice)obj).BDAddr);
        }     

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Root element IDBlueFirmware; the four public fields map to child elements of the same names.
    /// </summary>
    [XmlRootAttribute("IDBlueFirmware", Namespace="", IsNullable= false)]
    public class FirmwareData
    {
        public FirmwareData() 
        {
        }


        /// <summary>
        /// Firmware content carried as a single string element.
        /// </summary>
        [XmlElementAttribute("HexData", typeof(string))]
        public String HexData;
        [XmlElementAttribute("HardwareVersion", typeof(int))]
        public int HardwareVersion;
        [XmlElementAttribute("MajorVersion", typeof(int))]
        public int MajorVersion;
        [XmlElementAttribute("MinorVersion", typeof(int))]
        public int MinorVersion;    

        /// <summary>
        /// major.minor.build: MinorVersion packs the minor version (high byte) and the build (low
        /// byte), so MajorVersion 2 with MinorVersion 0x0103 is 2.1.3.
        /// </summary>
        public Version Version
        {
            get { return new Version(MajorVersion, MinorVersion >> 8 & 0xFF, MinorVersion & 0xFF); }
        }
    }
}
