using System;
namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// Bluetooth communication interface
	/// </summary>
	interface IBluetooth
	{
		void Init();
		void Clean();
		void Flush();

		bool StartDeviceSearch();
		Device[] GetDevices();
		int GetDeviceCount();
		void StopDeviceSearch();

		/// <summary>
		/// The result of connecting comes later through OnConnected or OnConnectFailed, not through
		/// the return value.
		/// </summary>
		bool BeginConnection();
		void BeginDisconnection();

		event EventHandler OnConnected;
		event EventHandler OnDisconnected ;
		event EventHandler OnSearchCompleted;
		event EventHandler OnConnectFailed ;

		/// <summary>
		/// Raw binary data
		/// </summary>
		byte[] DeviceAddress { get; set; }
		/// <summary>
		/// DeviceAddress and CurrentPinCode must be set before BeginConnection, which reads them.
		/// </summary>
		string CurrentPinCode {get; set;}
	}// end interface IBluetooth

	/// <summary>
	/// Comm layer interface
	/// </summary>
	interface IComm
	{
		/// <summary>
		/// This returns the number of bytes actually read, which may be less than count.
		/// </summary>
		int Read(byte[] bytes, int count);
		void Write(byte[] bytes);
		/// <summary>
		/// The number of bytes of data in
		/// the receive buffer
		/// </summary>
		int BytesAvailable { get; }
	}// end interface IComm
}// end namespace
