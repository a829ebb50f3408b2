/*
 * Defines the low-level contracts: IComm for serial byte transport, which SerialIO implements;
 * IBluetooth for device search, connection and pairing; and IAsyncEvents for raising driver
 * notifications with standard sender and EventArgs signatures.
 */
namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Represents a serial communication service.  This can support
	/// serial over USB, serial IO, and serial Bluetooth.  Only one
	/// instance per application.
	/// </summary>
	internal interface IComm
	{
		event System.EventHandler OnConnected;
		event System.EventHandler OnDisconnected;
		int BytesAvailable { get; }
		void Flush();
		/// <summary>
		/// Reads up to count bytes into bytes and returns how many were received.
		/// </summary>
		int Read(byte[] bytes, int count); 
		void Write(byte[] bytes);
	}

	internal interface IBluetooth
	{
		void Init();
		void Clean();

		event System.EventHandler OnSearchCompleted;
		event System.EventHandler OnConnectFailed;

		bool BeginConnection();
		void BeginDisconnection();

		bool AutoConnect(bool enabled);

		bool StartDeviceSearch();
		void StopDeviceSearch();

		int GetDeviceCount();
		Device[] GetDevices();

		/// <summary>
		/// Holds the target device address as raw bytes.
		/// </summary>
		byte[] DeviceAddress{get; set;}
		string CurrentPinCode{get; set;}

		/// <summary>
		/// Pairs with the device at addr using pinCode and returns whether it succeeded.
		/// </summary>
		bool Bond(byte[] addr, string pinCode);
		bool UnBond(byte[] addr);

		string StackInformation { get; }
	}

	internal interface IAsyncEvents
	{
		void RaiseAsyncReadBlock(object sender, System.EventArgs e);
		void RaiseAsyncWriteBlock(object sender, System.EventArgs e);
		void RaiseAsyncTagid(object sender, System.EventArgs e);
		void RaiseAsyncButtonPress(object sender, System.EventArgs e);
		void RaiseAsyncReadBlocks(object sender, System.EventArgs e);
		void RaiseConnectFailed(object sender, System.EventArgs e);
	}
}
