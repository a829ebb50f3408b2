// Stand-in for Franson BlueTools, holding only the members 013's PC/FransonBluetooth.cs calls.
// The licence key the library sets is a placeholder, so this stand-in behaves as the unlicensed
// library: Manager.GetManager refuses to start, and no Network, device or service can be had.
using System;
using System.IO;
using System.Windows.Forms;

namespace Franson.BlueTools
{
    public enum StackID
    {
        Microsoft,
        Widcomm
    }

    public class BlueToolsException : Exception
    {
        public BlueToolsException(string message) : base(message)
        {
        }
    }

    public class BlueToolsEventArgs : EventArgs
    {
    }

    public delegate void BlueToolsEventHandler(object sender, BlueToolsEventArgs eventArgs);

    public class License
    {
        private string licenseKey;

        public string LicenseKey
        {
            get { return licenseKey; }
            set { licenseKey = value; }
        }
    }

    public class Manager : IDisposable
    {
        private Manager()
        {
        }

        public static StackID StackID
        {
            get { return StackID.Microsoft; }
        }

        /// <summary>Refuses: no valid licence is installed.</summary>
        public static Manager GetManager()
        {
            // The library returns its Manager once a valid licence key is set. This stub always
            // throws, so no Manager object is ever created.
            throw new BlueToolsException("BlueTools is not licensed: the licence key is not valid.");
        }

        public Control Parent { get; set; }

        public Network[] Networks
        {
            // Always empty here, whereas the library lists the Bluetooth networks it finds.
            get { return new Network[0]; }
        }

        public void Dispose()
        {
        }
    }

    public class Address
    {
        private readonly string text;

        public Address(string address)
        {
            text = address;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public abstract class Network
    {
        public abstract Version StackVersion { get; }
        public abstract RemoteDevice[] Devices { get; }
        public event BlueToolsEventHandler DeviceDiscovered;
        public event BlueToolsEventHandler DeviceDiscoveryCompleted;
        public event BlueToolsEventHandler DeviceDiscoveryStarted;
        public event BlueToolsEventHandler DeviceLost;
        public event BlueToolsEventHandler Error;
        public abstract void DiscoverDevicesAsync();
        public abstract void CancelDeviceDiscovery();
        public abstract RemoteDevice ConnectDevice(Address address, string name);
    }

    public abstract class RemoteDevice
    {
        public abstract Address Address { get; }
        public abstract string Name { get; }
        public abstract bool Bonded { get; }
        public abstract void Bond(string pin);
        public abstract void Unbond();
        public abstract RemoteService ConnectService(int channel, string name);
    }

    public abstract class RemoteService
    {
        public abstract Stream Stream { get; }
    }
}
