/*
 * Adapts the BtLib Bluetooth wrapper to the driver's IBluetooth and IComm interfaces. Init must
 * run first: it initializes the wrapper, creates the device object that the other calls go
 * through, and hooks the wrapper's connect, disconnect and search-complete callbacks to this
 * class's .NET events. A byte address set through DeviceAddress is formatted into the device info,
 * which BeginConnection passes to the wrapper together with the current PIN. Once connected, Read,
 * Write, Flush and BytesAvailable move data through the same device object.
 */
using System;
using Jalsavex.IDBlue;

namespace Jalsavex.IDBlue.Lowlevel
{
    /// <summary>
    /// Summary description for BTLibAccess.
    /// </summary>
    class BTLibAccess : IBluetooth, IComm
    {
        /// <summary>
        /// Stays null until Init runs, so the methods that call through it need Init to have run.
        /// </summary>
        private BtLib.BtMicrosoft dev;

        // For Bluetooth

        string pinCode = "0000";

        /// <summary>
        /// Holds the last list returned by GetDevices; GetDeviceCount does not refresh it.
        /// </summary>
        BtLib.BtDeviceInfo[] devInfo;
        /// <summary>
        /// Holds the colon-formatted address that BeginConnection sends. Init replaces this object,
        /// so DeviceAddress must be set after Init.
        /// </summary>
        BtLib.BtDeviceInfo myDevice;

        private byte[] m_DeviceAddress;
        public byte[] DeviceAddress
        {
            get
            {
                return m_DeviceAddress;
            }
            set
            {
                // Don't get the reference, get the values

                if (value != null)
                {
                    // The caller's bytes are copied, so later changes to their array do not alter
                    // the stored address.
                    m_DeviceAddress = new byte[value.Length];
                    Array.Copy(value, m_DeviceAddress, value.Length);
                }
                else
                {
                    m_DeviceAddress = null;
                }

                // If the address is NOT Null, convert it.

                if (m_DeviceAddress != null)
                {
                    string s1 = "";
                    string s = "";

                    // Prepare the device address in the proper format.

                    for (int i = 0; i < m_DeviceAddress.Length; i++)
                    {
                        string tempS;

                        // Each byte becomes two uppercase hex digits, with a colon between bytes
                        // but none after the last, so {0x00, 0x1A, 0x7D} gives "00:1A:7D".
                        tempS = m_DeviceAddress[i].ToString("X");
                        if (tempS.Length == 1)
                        {
                            tempS = "0" + tempS;
                        }

                        if (i == m_DeviceAddress.Length - 1)
                        {
                            s1 = "";
                        }
                        else
                        {
                            s1 = ":";
                        }

                        s = s + tempS + s1;
                    }
                    
                    myDevice.DeviceAddress = s;
                    myDevice.DeviceName = "";
                }

                // The address is Null. Clear the values stored in the variable
                // and the hardware library.

                else
                {
                    // Clears the target address in the device info as well as the stored byte
                    // copy.
                    myDevice.DeviceAddress = null;
                    myDevice.DeviceName = "";
                }
            }
        }

        public string CurrentPinCode
        {
            get
            {
                return pinCode;
            }
            set
            {
                pinCode = value;
            }
        }


        public BTLibAccess()
        {
            // Create the device information

            myDevice = new BtLib.BtDeviceInfo();
        }

        public void Init()
        {
            // Initialize the wrapper library.

            BtLib.ManagedWrapper.minitialize();

            // Create the device object and its device information.

            dev = new BtLib.BtMicrosoft();
            // A new device info object discards any address that was formatted before Init.
            myDevice = new BtLib.BtDeviceInfo();

            // Setup the events that are forwarded to the .NET interface,
            // which will pass them on to the calling program.

            dev.DeviceConnected 	+= new BtLib.BtMicrosoft.__Delegate_DeviceConnected(dev_DeviceConnected);
            // Like the connect hook above it, these hooks route wrapper callbacks to the private
            // handlers below, which raise the public events.
            dev.DeviceDisconnected 	+= new BtLib.BtMicrosoft.__Delegate_DeviceDisconnected(dev_DeviceDisconnected);
            dev.SearchComplete 		+= new BtLib.BtMicrosoft.__Delegate_SearchComplete(dev_SearchComplete);
        }

        /// <summary>
        /// Needs Init to have created the device object first.
        /// </summary>
        public void Clean()
        {
            // The memory will be free by .NET

            dev.Dispose();
        }

        public bool BeginConnection()
        {
            // The wrapper reports success as 0; any other code gives false.
            if (dev.BeginConnection(myDevice.DeviceAddress, pinCode) == 0)
            {
                return true;
            }

            return false;
        }

        public void BeginDisconnection()
        {
            dev.BeginDisconnection();
        }

        public bool AutoConnect(bool enabled)
        {
            // Turns the wrapper's reconnect setting on or off; the method always returns true.
            dev.ReConnect = enabled;
            return true;
        }

        public bool StartDeviceSearch()
        {
            return dev.StartDeviceSearch();
        }
        
        public void StopDeviceSearch()
        {
            dev.StopDeviceSearch();
        }
        
        public Device[] GetDevices()
        {
            // Keeps the wrapper's list and copies each entry's name and address into a Device, in
            // the same order.
            devInfo = dev.GetDevices();

            Device[] names = new Device[devInfo.Length];
            int cnt = 0;

            foreach (BtLib.BtDeviceInfo bdi in devInfo)
            {
                names[cnt++] = new Device(bdi.DeviceName, bdi.DeviceAddress);
            }
            return names;
        }

        public int GetDeviceCount()
        {
            int retVal;

            // Asks the wrapper for a new list instead of counting devInfo.
            retVal = dev.GetDevices().Length;
            return retVal;
        }

        public Boolean Bond(byte[] addr, string pinCode)
        {
            return false;
        }

        public Boolean UnBond(byte[] addr)
        {
            return false;
        }

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;
        public event EventHandler OnSearchCompleted;
        public event EventHandler OnConnectFailed;

        // Read some bytes. Wait for them if they don't exist
        public int Read(byte[] bytes, int count)
        {
            uint countRead = 0;
            // Convert.ToUInt32 throws an OverflowException if the count is negative.
            uint countToRead = Convert.ToUInt32(count);

            // The wrapper reports through countRead how many bytes it read, and that number is
            // what the method returns.
            dev.Read(bytes, countToRead, ref countRead);
            return Convert.ToInt32(countRead);
        }

        // Write some bytes
        public void Write(byte[] bytes)
        {
            uint countToWrite = Convert.ToUInt32(bytes.Length);

            dev.Write(bytes, countToWrite);
        }

        // Flush the port
        public void Flush()
        {
            dev.Flush();
        }

        // Get the number of bytes that are currently available to the
        // application to read from the hardware
        public int BytesAvailable
        {
            get
            {
                // When not connected, 0 is returned without asking the wrapper.
                if (dev.IsConnected)
                {
                    return Convert.ToInt32(dev.BytesAvailable);
                }

                return 0;
            }
        }

        private void dev_DeviceConnected()
        {
            // An event with no subscribers is null, so this check avoids a NullReferenceException;
            // the other two handlers use the same check.
            if (OnConnected != null)
            {
                OnConnected(this, new EventArgs());
            }
        }

        private void dev_DeviceDisconnected()
        {
            if (OnDisconnected != null)
            {
                OnDisconnected(this, new EventArgs());
            }
        }

        private void dev_SearchComplete()
        {
            if (OnSearchCompleted != null)
            {
                OnSearchCompleted(this, new EventArgs());
            }
        }

        public string StackInformation
        {
            get
            {
                return "Microsoft Stack (Jalsavex BT Wrapper)";
            }
        }
    }
}
