using System;
namespace Jalsavex.IDBlue.Lowlevel
{

    /// <summary>
    /// Raise hooks the transport calls to pass reader events up to the top-level driver.
    /// </summary>
    internal interface IAsyncEvents
    {
        void RaiseAsyncReadBlock(object sender, EventArgs e);
        void RaiseAsyncWriteBlock(object sender, EventArgs e);
        void RaiseAsyncTagid(object sender, EventArgs e);
        void RaiseAsyncButtonPress(object sender, EventArgs e); // it could be raised by the tablet or the remote device
        void RaiseAsyncReadBlocks(object sender, EventArgs e);
        void RaiseConnectFailed(object sender, EventArgs e);
    }

    /// <summary>
    /// Contract each Bluetooth stack adapter implements. Init runs once before use, and Clean runs
    /// after pending finalizers have completed.
    /// </summary>
    internal interface IBluetooth
    {
        // Centralized cleanup calls
        void Init(); // Any code that is run once: 'pseudo-Constructor'
        void Clean(); // Any code that should be run after GC.WaitForPendingFinalizers();

        // Communications Functions
        bool BeginConnection();
        void BeginDisconnection();
        bool AutoConnect(bool enabled);

        // Device lookup and bonding functions
        bool StartDeviceSearch();
        void StopDeviceSearch();
        /// <summary>
        /// Index positions line up with GetDeviceCount, so an index is valid from 0 to count minus
        /// 1.
        /// </summary>
        Device[] GetDevices(); // by ID
        int GetDeviceCount(); // Use this as the "primary interface" to bluetooth device selection

        // Dependency Injection Properties
        byte[] DeviceAddress { get; set; } // get/set bluetooth device address
        string CurrentPinCode { get; set; } // Get SET Pairing pin code for remote device
        bool Bond(byte[] addr, string pinCode);
        bool UnBond(byte[] addr);

        // Event Management + synchronous completed event
        event EventHandler OnSearchCompleted; // raise this also. Note the top-level driver must handle this with high priority, so we don't want to rely on asynch logic.
        event EventHandler OnConnectFailed; // raise this also. Note the top-level driver must handle this with high priority, so we don't want to rely on asynch logic.

        string StackInformation { get; }

    }

    /// <summary>
    /// Minimal byte-stream transport shared by the serial and Bluetooth links. Read returns the
    /// number of bytes actually read, which can be fewer than count.
    /// </summary>
    internal interface IComm
    {
        // Event Handling
        event EventHandler OnConnected;
        event EventHandler OnDisconnected;

        // Communication Functions
        int Read(byte[] bytes, int count);
        void Write(byte[] bytes);

        // Helper functions for communication
        void Flush();
        int BytesAvailable { get; }

    }

}
