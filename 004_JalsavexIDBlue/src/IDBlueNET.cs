/*
 * Wraps one Lowlevel.IDBlueDriver in a facade that is locked on the instance for the RFID reader.
 * The constructor resolves a connection method, builds the driver and relays the driver's events
 * and the shared InvokeForm's async events to this class's public events. Most public members take
 * lock(this) and pass through to the driver or its protocol object, returning the driver's
 * ErrorCode (0 is success). Device and tag operations first call CheckForConnected, which throws
 * when the driver reports no active reader. Search, bonding, addressing and connect/disconnect
 * calls skip that check. Dispose detaches subscribers and handlers, then disposes the driver.
 */
using System;
using System.Collections;

namespace Jalsavex.IDBlue
{
	public sealed class IDBlueNET : IDisposable
	{
		/// <summary>
		/// Created once in Initialize and used by nearly every member without a null check, so the
		/// instance is only usable after construction succeeds.
		/// </summary>
		private Lowlevel.IDBlueDriver m_Driver;
		/// <summary>
		/// Becomes true only as the last step of Initialize, after all wiring succeeded; the
		/// obsolete Init uses it to skip a second initialization.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// Set only after the constructor's Initialize returned, so the public Dispose does nothing
		/// for an instance whose construction threw; the finalizer path does not look at this flag.
		/// </summary>
		private bool constructed;
		/// <summary>
		/// Shared instance from InvokeForm.GetInstance. It holds delegates pointing at this object,
		/// so Dispose must unhook them or the form keeps this instance reachable.
		/// </summary>
		private InvokeForm invokeFrm;
		/// <summary>
		/// Guards Dispose(bool) so the cleanup steps run once even if both Dispose and the
		/// finalizer reach it.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Overwritten by every constructor before Initialize reads it, so this initializer is
		/// never the value the driver is built with.
		/// </summary>
		private IDBlueConnectionMethod m_ConnectionMethod = IDBlueConnectionMethod.Bluetooth;
		/// <summary>
		/// Only changed through the PIN setter, which bounds its length.
		/// </summary>
		private string _pin = "0000";

		public event DeviceActivated OnDeviceActivated;
		public event DeviceDeactivated OnDeviceDeactivated;
		public event DeviceEvent OnConnectFailed;
		public event SearchComplete OnSearchComplete;
		public event AsyncRead OnAsyncRead;
		public event AsyncWrote OnAsyncWrote;
		public event AsyncTagID OnAsyncTagID;
		public event ButtonPressed OnAsyncButtonPress;
		public event AsyncTagEvent OnAsyncReadBlocks;

		/// <summary>
		/// Normalizes the requested method before building the driver: SerialIO is folded into
		/// Serial, and Bluetooth means "pick per platform". For example, the parameterless
		/// constructor passes Bluetooth, which becomes Franson on Windows CE 5 or later and
		/// Baracoda elsewhere. Any other method is kept as given.
		/// </summary>
		public IDBlueNET(IDBlueConnectionMethod connectionMethod)
		{
			if (connectionMethod == IDBlueConnectionMethod.SerialIO)
				connectionMethod = IDBlueConnectionMethod.Serial;
			if (connectionMethod == IDBlueConnectionMethod.Bluetooth)
				connectionMethod = GetDefaultConnectionMethod();

			m_ConnectionMethod = connectionMethod;
			// Throws IDBlueInitException on failure, which leaves constructed false.
			Initialize();
			constructed = true;
		}

		public IDBlueNET() : this(IDBlueConnectionMethod.Bluetooth)
		{
		}

		/// <summary>
		/// Dispose(bool) never consults its flag, so finalization performs the same event clearing
		/// and driver disposal as an explicit Dispose.
		/// </summary>
		~IDBlueNET()
		{
			Dispose(false);
		}

		/// <summary>
		/// Only Windows CE with major version 5 or higher selects Franson. Windows CE 4.x, desktop
		/// Windows and every other platform fall back to Baracoda.
		/// </summary>
		private IDBlueConnectionMethod GetDefaultConnectionMethod()
		{
			IDBlueConnectionMethod method = IDBlueConnectionMethod.Baracoda;
			OperatingSystem os = Environment.OSVersion;
			if (os.Platform == PlatformID.WinCE && os.Version.Major >= 5)
				method = IDBlueConnectionMethod.Franson;
			return method;
		}

		public void Dispose()
		{
			// Cleanup is skipped entirely when construction did not finish, and the finalizer is
			// suppressed only after cleanup ran.
			if (constructed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Clears six of the public events and detaches the five InvokeForm handlers before
		/// disposing the driver. Removal works with newly built delegates because delegates compare
		/// equal when target and method match.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				OnDeviceDeactivated = null;
				OnDeviceActivated = null;
				OnSearchComplete = null;
				OnAsyncRead = null;
				OnAsyncWrote = null;
				OnAsyncTagID = null;
				if (invokeFrm != null)
				{
					invokeFrm.OnAsyncReadBlock -= new Lowlevel.AsyncReadBlock(m_Driver_OnAsyncReadBlock);
					invokeFrm.OnAsyncWroteBlock -= new Lowlevel.AsyncWroteBlock(m_Driver_OnAsyncWroteBlock);
					invokeFrm.OnAsyncTagIdRead -= new Lowlevel.AsyncTagIdRead(m_Driver_OnAsyncTagIdRead);
					invokeFrm.OnAsyncButtonPress -= new Lowlevel.AsyncButtonPress(invokeFrm_OnAsyncButtonPress);
					invokeFrm.OnAsyncReadBlocks -= new Lowlevel.AsyncDriverTagEvent(m_Driver_OnAsyncReadBlocks);
				}
				if (m_Driver != null)
					m_Driver.Dispose();
			}
			disposed = true;
		}

		/// <summary>
		/// The order is: create the driver, hook its four events, fetch and hide the shared form,
		/// hook its five async events, then give the driver an empty address. initialized is set
		/// last, so any throw leaves it false.
		/// </summary>
		private void Initialize()
		{
			try
			{
				m_Driver = new Lowlevel.IDBlueDriver(m_ConnectionMethod);
				m_Driver.OnDeviceActivated += new Lowlevel.DeviceActivated(m_Driver_OnDeviceActivated);
				m_Driver.OnDeviceDeactivated += new Lowlevel.DeviceDeactivated(m_Driver_OnDeviceDeactivated);
				m_Driver.OnSearchComplete += new Lowlevel.SearchComplete(m_Driver_OnSearchComplete);
				m_Driver.OnConnectFailed += new EventHandler(m_Driver_OnConnectFailed);

				invokeFrm = InvokeForm.GetInstance();
				// The form stays hidden; only its events are used here.
				invokeFrm.Hide();
				invokeFrm.OnAsyncReadBlock += new Lowlevel.AsyncReadBlock(m_Driver_OnAsyncReadBlock);
				invokeFrm.OnAsyncWroteBlock += new Lowlevel.AsyncWroteBlock(m_Driver_OnAsyncWroteBlock);
				invokeFrm.OnAsyncTagIdRead += new Lowlevel.AsyncTagIdRead(m_Driver_OnAsyncTagIdRead);
				invokeFrm.OnAsyncButtonPress += new Lowlevel.AsyncButtonPress(invokeFrm_OnAsyncButtonPress);
				invokeFrm.OnAsyncReadBlocks += new Lowlevel.AsyncDriverTagEvent(m_Driver_OnAsyncReadBlocks);

				// Starts the driver with a fresh six-byte array, so the DeviceAddress getter does
				// not return null before the caller sets an address.
				m_Driver.DeviceAddress = new byte[6];
				initialized = true;
			}
			catch (Exception e)
			{
				Common.Utils.Logging.Instance.error(e.ToString());
				if (!(e is IDBlueInitException))
					throw new IDBlueInitException("Initialization error; see inner exception for details", e);
				throw;
			}
		}

		/// <summary>
		/// Does no connection check, so the driver's async buffer can still be read after the
		/// reader disconnects.
		/// </summary>
		public DataBuffer AsyncData
		{
			get { lock (this) { return m_Driver.AsyncBuffer; } }
		}

		[Obsolete("Please use the IsConnected property instead")]
		public bool ReaderActivated
		{
			get { lock (this) { return m_Driver.ReaderActivated; } }
		}

		/// <summary>
		/// Reads the same flag CheckForConnected tests, but returns false instead of throwing.
		/// </summary>
		public bool IsConnected
		{
			get { lock (this) { return m_Driver.ReaderActivated; } }
		}

		public IDBlueConnectionMethod ConnectionMethod
		{
			get { lock (this) { return m_ConnectionMethod; } }
		}

		/// <summary>
		/// Like DeviceAddress and Device, this needs no connection, so the port can be set before
		/// BeginConnection.
		/// </summary>
		public int SerialPort
		{
			get { lock (this) { return m_Driver.CommPort; } }
			set { lock (this) { m_Driver.CommPort = value; } }
		}

		public byte[] DeviceAddress
		{
			get { lock (this) { return m_Driver.DeviceAddress; } }
			set { lock (this) { m_Driver.DeviceAddress = value; } }
		}

		/// <summary>
		/// Converts between the driver's byte address and its string form by building a Device with
		/// a null first argument. The setter parses the string the same way, so the string format
		/// is whatever Device accepts.
		/// </summary>
		public string Device
		{
			get { lock (this) { return new Device(null, m_Driver.DeviceAddress).AddressStr; } }
			set { lock (this) { m_Driver.DeviceAddress = new Device(null, value).Address; } }
		}

		public string PIN
		{
			get { lock (this) { return _pin; } }
			set
			{
				lock (this)
				{
					// A null PIN or one longer than 16 characters is rejected. An empty string
					// passes, and the characters are not checked to be digits.
					if (value == null || value.Length > 16)
						throw new ArgumentException("Error: PIN must be less than or equal to 16 digits");
					_pin = value;
				}
			}
		}

		/// <summary>
		/// No connection check, since this is how a connection is started; the driver's code is
		/// returned as is.
		/// </summary>
		public ErrorCode BeginConnection()
		{
			lock (this) { return m_Driver.Activate(); }
		}

		public ErrorCode Disconnect()
		{
			lock (this) { return m_Driver.Deactivate(); }
		}

		/// <summary>
		/// Bonding, search and device-list calls below also skip CheckForConnected and work while
		/// disconnected.
		/// </summary>
		public bool AutoConnect(bool enable)
		{
			lock (this) { return m_Driver.AutoConnect(enable); }
		}

		public bool Bond(byte[] address, string pinCode)
		{
			lock (this) { return m_Driver.Bond(address, pinCode); }
		}

		public bool UnBond(byte[] address)
		{
			lock (this) { return m_Driver.UnBond(address); }
		}

		public bool StartDeviceSearch()
		{
			lock (this) { return m_Driver.StartDeviceSearch(); }
		}

		public void StopDeviceSearch()
		{
			lock (this) { m_Driver.StopDeviceSearch(); }
		}

		public Device[] GetDevices()
		{
			lock (this) { return m_Driver.GetDevices(); }
		}

		/// <summary>
		/// Throws IDBlueNotConnectedException rather than returning false when no reader is active.
		/// Otherwise it maps the driver's code to a bool, true only for 0.
		/// </summary>
		public bool BeginCommands()
		{
			lock (this)
			{
				CheckForConnected();
				ErrorCode ec = m_Driver.IndicateReactiveStart();
				return ec == 0;
			}
		}

		/// <summary>
		/// isError is passed to the driver's reactive-stop indication; the result follows the same
		/// 0-means-true rule as BeginCommands.
		/// </summary>
		public bool EndCommands(bool isError)
		{
			lock (this)
			{
				CheckForConnected();
				ErrorCode ec = m_Driver.IndicateReactiveStop(isError);
				return ec == 0;
			}
		}

		public ErrorCode ScanMediaId(out SelectMediaObject selMediaObject)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ScanTagId(out selMediaObject);
			}
		}

		/// <summary>
		/// Targets whichever tag is in the field by passing protocol.AnyInTag as the tag id. The id
		/// the driver reports back lands in a local and is discarded; the third overload returns it
		/// instead.
		/// </summary>
		public ErrorCode ReadBlock(int index, out Block data)
		{
			byte[] tagId;
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ReadBlock(out tagId, m_Driver.protocol.AnyInTag, index, out data);
			}
		}

		/// <summary>
		/// Addresses one specific tag; the id the driver echoes back is dropped.
		/// </summary>
		public ErrorCode ReadBlock(byte[] tagId, int index, out Block data)
		{
			byte[] readTagId;
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ReadBlock(out readTagId, tagId, index, out data);
			}
		}

		public ErrorCode ReadBlock(int index, out Block data, out byte[] tagId)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ReadBlock(out tagId, m_Driver.protocol.AnyInTag, index, out data);
			}
		}

		/// <summary>
		/// The WriteBlock overloads mirror the ReadBlock ones: any tag, a given tag, or any tag
		/// with the written tag's id returned.
		/// </summary>
		public ErrorCode WriteBlock(int index, Block data)
		{
			byte[] tagId;
			lock (this)
			{
				CheckForConnected();
				return m_Driver.WriteBlock(out tagId, m_Driver.protocol.AnyInTag, index, data);
			}
		}

		public ErrorCode WriteBlock(byte[] tagId, int index, Block data)
		{
			byte[] writtenTagId;
			lock (this)
			{
				CheckForConnected();
				return m_Driver.WriteBlock(out writtenTagId, tagId, index, data);
			}
		}

		public ErrorCode WriteBlock(int index, Block data, out byte[] tagId)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.WriteBlock(out tagId, m_Driver.protocol.AnyInTag, index, data);
			}
		}

		/// <summary>
		/// The multi-block overloads call the protocol object directly instead of a driver method,
		/// still behind the lock and connection check.
		/// </summary>
		public ErrorCode WriteBlocks(int index, ArrayList blockArray)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.protocol.WriteBlocks(index, blockArray);
			}
		}

		public ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.protocol.WriteBlocks(tagId, index, blockArray);
			}
		}

		public ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId)
		{
			lock (this)
			{
				CheckForConnected();
				// The out parameter is assigned up front; the protocol call assigns it again.
				tagId = null;
				return m_Driver.protocol.WriteBlocks(index, blockArray, out tagId);
			}
		}

		/// <summary>
		/// Reads count blocks starting at index from any tag in the field.
		/// </summary>
		public ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray)
		{
			lock (this)
			{
				CheckForConnected();
				blockArray = null;
				return m_Driver.protocol.ReadBlocks(index, count, out blockArray);
			}
		}

		public ErrorCode ReadBlocks(byte[] tagId, int index, int count, out ArrayList blockArray)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.protocol.ReadBlocks(tagId, index, count, out blockArray);
			}
		}

		public ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId)
		{
			lock (this)
			{
				CheckForConnected();
				tagId = null;
				blockArray = null;
				return m_Driver.protocol.ReadBlocks(index, count, out blockArray, out tagId);
			}
		}

		public ErrorCode GetTagInfo(byte[] tagId, out TagInformation tagInfo)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetTagInfo(tagId, out tagInfo);
			}
		}

		/// <summary>
		/// Uses protocol.AnyInTag, so the information comes from whichever tag answers.
		/// </summary>
		public ErrorCode GetTagInfo(out TagInformation tagInfo)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetTagInfo(m_Driver.protocol.AnyInTag, out tagInfo);
			}
		}

		/// <summary>
		/// Static, so it takes no lock, needs no connection and never touches a driver; it only
		/// looks up the protocol's tag-id length.
		/// </summary>
		public static int LookupTagIdLength(RFIDProtocol protocol)
		{
			return Common.Protocols.IRfidProtocol.GetProtocolByType(protocol).TagIdLength;
		}

		public ErrorCode LockBlock(int blockIndex)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.LockBlock(m_Driver.protocol.AnyInTag, blockIndex);
			}
		}

		public ErrorCode LockBlock(byte[] tagId, int blockIndex)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.LockBlock(tagId, blockIndex);
			}
		}

		/// <summary>
		/// The Begin* calls return once the request is issued; results arrive later through the
		/// async events relayed from InvokeForm.
		/// </summary>
		public ErrorCode BeginSelectTagId()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.BeginSelectTagId();
			}
		}

		public ErrorCode BeginReadBlock(int blockIndex)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.BeginReadBlock(blockIndex);
			}
		}

		public ErrorCode BeginWriteBlock(int blockIndex, Block data)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.BeginWriteBlock(blockIndex, data);
			}
		}

		public ErrorCode BeginButtonPress()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.BeginButtonPress();
			}
		}

		/// <summary>
		/// Unlike the other Begin* calls, this one switches the connected mode to READ_BLOCKS with
		/// the given index and count.
		/// </summary>
		public ErrorCode BeginReadBlocks(int index, int count)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetConnectedProperty(ConnectedOpMode.READ_BLOCKS, index, count);
			}
		}

		public ErrorCode PowerDown()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.PowerDown();
			}
		}

		public ErrorCode TurnOffBluetooth()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.TurnOffBT();
			}
		}

		public ErrorCode Beep(BeepType type)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.Beep(type);
			}
		}

		public ErrorCode ResetState()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ResetState();
			}
		}

		public ErrorCode GetStatus(out IDBlueStatus status)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetStatus(out status);
			}
		}

		public ErrorCode StartScan()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.EnableScan();
			}
		}

		/// <summary>
		/// Has no connection check, so stopping a scan does not throw when the reader is not
		/// active.
		/// </summary>
		public ErrorCode StopScan()
		{
			lock (this) { return m_Driver.DisableScan(); }
		}

		public ErrorCode GetTagCount(out int count)
		{
			lock (this)
			{
				CheckForConnected();
				count = 0;
				return m_Driver.GetTagCount(out count);
			}
		}

		/// <summary>
		/// tagRecord is nulled before the check so the out parameter is assigned even when
		/// CheckForConnected throws.
		/// </summary>
		public ErrorCode GetTag(int index, out Tag tagRecord)
		{
			lock (this)
			{
				tagRecord = null;
				CheckForConnected();
				return m_Driver.GetTag(index, out tagRecord);
			}
		}

		public ErrorCode ClearTagList()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ClearTagList();
			}
		}

		/// <summary>
		/// Called inside the caller's lock by every public user, so the flag and the following
		/// driver call are not interleaved with another caller on this instance.
		/// </summary>
		private void CheckForConnected()
		{
			if (!m_Driver.ReaderActivated)
				throw new IDBlueNotConnectedException("IDBlue™ does not have a Bluetooth connection to this application.");
		}

		/// <summary>
		/// Unlike the public members, this takes no lock itself.
		/// </summary>
		internal ErrorCode GetProperty(Property property, ref object propertyValue)
		{
			CheckForConnected();
			return m_Driver.GetProperty(property, ref propertyValue);
		}

		/// <summary>
		/// Every configuration property below checks the connection in both getter and setter, so
		/// reading a setting while disconnected throws.
		/// </summary>
		public bool ContinuousScanEnabled
		{
			get { lock (this) { CheckForConnected(); return m_Driver.ContinuousModeEnabled; } }
			set { lock (this) { CheckForConnected(); m_Driver.ContinuousModeEnabled = value; } }
		}

		public bool TimestampRequired
		{
			get { lock (this) { CheckForConnected(); return m_Driver.RequireTimestamp; } }
			set { lock (this) { CheckForConnected(); m_Driver.RequireTimestamp = value; } }
		}

		public int DuplicateElimination
		{
			get { lock (this) { CheckForConnected(); return m_Driver.DuplicateElimination; } }
			set { lock (this) { CheckForConnected(); m_Driver.DuplicateElimination = value; } }
		}

		public bool BuzzerEnabled
		{
			get { lock (this) { CheckForConnected(); return m_Driver.BuzzerEnabled; } }
			set { lock (this) { CheckForConnected(); m_Driver.BuzzerEnabled = value; } }
		}

		public int ContinuousScanTimeout
		{
			get { lock (this) { CheckForConnected(); return m_Driver.ContinuousScanTimeout; } }
			set { lock (this) { CheckForConnected(); m_Driver.ContinuousScanTimeout = value; } }
		}

		public int BlockCount
		{
			get { lock (this) { CheckForConnected(); return m_Driver.BlockCount; } }
			set { lock (this) { CheckForConnected(); m_Driver.BlockCount = value; } }
		}

		public int BlockIndex
		{
			get { lock (this) { CheckForConnected(); return m_Driver.BlockIndex; } }
			set { lock (this) { CheckForConnected(); m_Driver.BlockIndex = value; } }
		}

		public byte[] BlockData
		{
			get { lock (this) { CheckForConnected(); return m_Driver.BlockData; } }
			set { lock (this) { CheckForConnected(); m_Driver.BlockData = value; } }
		}

		public ConnectedOpMode ConnectedMode
		{
			get { lock (this) { CheckForConnected(); return m_Driver.ConnectedMode; } }
			set { lock (this) { CheckForConnected(); m_Driver.ConnectedMode = value; } }
		}

		public ErrorCode SetConnectedMode(ConnectedOpMode mode)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetConnectedProperty(mode);
			}
		}

		public ErrorCode SetConnectedMode(ConnectedOpMode mode, int index)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetConnectedProperty(mode, index);
			}
		}

		/// <summary>
		/// The count argument is fixed at 0 when a block is supplied.
		/// </summary>
		public ErrorCode SetConnectedMode(ConnectedOpMode mode, int index, Block data)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetConnectedProperty(mode, index, 0, data);
			}
		}

		public DisconnectedOpMode DisconnectedMode
		{
			get { lock (this) { CheckForConnected(); return m_Driver.DisconnectedMode; } }
			set { lock (this) { CheckForConnected(); m_Driver.DisconnectedMode = value; } }
		}

		public RFIDProtocol RfidProtocol
		{
			get { lock (this) { CheckForConnected(); return m_Driver.RfidProtocol; } }
			set { lock (this) { CheckForConnected(); m_Driver.RfidProtocol = value; } }
		}

		public DateTime Timestamp
		{
			get { lock (this) { CheckForConnected(); return m_Driver.Timestamp; } }
			set { lock (this) { CheckForConnected(); m_Driver.Timestamp = value; } }
		}

		public int DeviceTimeout
		{
			get { lock (this) { CheckForConnected(); return m_Driver.DeviceTimeout; } }
			// Convert.ToUInt16 throws OverflowException outside 0 to 65535; for example 70000 or
			// -1 fails before the driver is touched. The same holds for RfidTimeout and
			// BluetoothTimeout.
			set { lock (this) { CheckForConnected(); m_Driver.DeviceTimeout = Convert.ToUInt16(value); } }
		}

		public int RfidTimeout
		{
			get { lock (this) { CheckForConnected(); return m_Driver.RfidTimeout; } }
			set { lock (this) { CheckForConnected(); m_Driver.RfidTimeout = Convert.ToUInt16(value); } }
		}

		public int BluetoothTimeout
		{
			get { lock (this) { CheckForConnected(); return m_Driver.BluetoothTimeout; } }
			set { lock (this) { CheckForConnected(); m_Driver.BluetoothTimeout = Convert.ToUInt16(value); } }
		}

		public ErrorCode SaveDefaults()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SaveDefaults();
			}
		}

		public ErrorCode RestoreDefaults()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.RestoreDefaults();
			}
		}

		/// <summary>
		/// Each relay handler raises the matching public event only when it has subscribers, so an
		/// unsubscribed event is a no-op.
		/// </summary>
		private void m_Driver_OnDeviceActivated()
		{
			if (OnDeviceActivated != null)
				OnDeviceActivated();
		}

		private void m_Driver_OnDeviceDeactivated()
		{
			if (OnDeviceDeactivated != null)
				OnDeviceDeactivated();
		}

		private void m_Driver_OnSearchComplete()
		{
			if (OnSearchComplete != null)
				OnSearchComplete();
		}

		private void m_Driver_OnAsyncReadBlock()
		{
			if (OnAsyncRead != null)
				OnAsyncRead();
		}

		private void m_Driver_OnAsyncWroteBlock()
		{
			if (OnAsyncWrote != null)
				OnAsyncWrote();
		}

		private void m_Driver_OnAsyncTagIdRead()
		{
			if (OnAsyncTagID != null)
				OnAsyncTagID();
		}

		private void invokeFrm_OnAsyncButtonPress()
		{
			if (OnAsyncButtonPress != null)
				OnAsyncButtonPress();
		}

		private void m_Driver_OnAsyncReadBlocks()
		{
			if (OnAsyncReadBlocks != null)
				OnAsyncReadBlocks();
		}

		/// <summary>
		/// Drops the sender and EventArgs, since the public event takes no arguments.
		/// </summary>
		private void m_Driver_OnConnectFailed(object sender, EventArgs e)
		{
			if (OnConnectFailed != null)
				OnConnectFailed();
		}

		[Obsolete("This method has been superceded by the GetTagCount method; please use GetTagCount instead", false)]
		public ErrorCode GetEntryCount(out int entryCount)
		{
			lock (this)
			{
				entryCount = 0;
				CheckForConnected();
				return m_Driver.GetTagCount(out entryCount);
			}
		}

		[Obsolete("This method has been superceded by the GetTag method; please use GetTag instead", false)]
		public ErrorCode GetEntry(int entryIndex, out EntryPoint entry)
		{
			lock (this)
			{
				Tag tag = null;
				entry = null;
				CheckForConnected();
				ErrorCode ec = m_Driver.GetTag(entryIndex, out tag);
				entry = EntryPoint.ConvertTag(tag);
				return ec;
			}
		}

		/// <summary>
		/// Reads the count, then fetches each index in turn, all under one lock. A count of 0 gives
		/// an empty array and code 0. If GetTag fails at any index, for example index 1 of 3, the
		/// partial array is discarded, the out value is null and that error code is returned.
		/// </summary>
		public ErrorCode GetTagList(out Tag[] tagArray)
		{
			lock (this)
			{
				CheckForConnected();
				tagArray = null;

				int count;
				ErrorCode ec = m_Driver.GetTagCount(out count);
				if (ec != 0)
				{
					tagArray = null;
					return ec;
				}

				tagArray = new Tag[count];
				for (int i = 0; i < count; i++)
				{
					Tag tag;
					ec = m_Driver.GetTag(i, out tag);
					if (ec != 0)
					{
						tagArray = null;
						return ec;
					}
					tagArray[i] = tag;
				}
				return ec;
			}
		}

		/// <summary>
		/// Same loop as GetTagList, but each tag is converted to an EntryPoint as it is fetched.
		/// </summary>
		[Obsolete("This method has been superceded by the GetTagList method; please use GetTagList instead", false)]
		public ErrorCode GetAllEntries(out EntryPoint[] entryPointArray)
		{
			lock (this)
			{
				CheckForConnected();
				entryPointArray = null;

				int count;
				ErrorCode ec = m_Driver.GetTagCount(out count);
				if (ec != 0)
				{
					entryPointArray = null;
					return ec;
				}

				entryPointArray = new EntryPoint[count];
				for (int i = 0; i < count; i++)
				{
					Tag tag;
					ec = m_Driver.GetTag(i, out tag);
					if (ec != 0)
					{
						entryPointArray = null;
						return ec;
					}
					entryPointArray[i] = EntryPoint.ConvertTag(tag);
				}
				return ec;
			}
		}

		[Obsolete("This method has been superceded by the ClearTagList method; please use ClearTagList instead", false)]
		public ErrorCode ClearEntries()
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.ClearTagList();
			}
		}

		[Obsolete("This method is obsolete; please use the Timestamp property instead")]
		public ErrorCode SetTime(DateTime time)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetTime(time);
			}
		}

		[Obsolete("Please use the timestamp property to retrieve the device's current time")]
		public ErrorCode GetTime(out DateTime time)
		{
			lock (this)
			{
				time = DateTime.MinValue;
				CheckForConnected();
				return m_Driver.GetTime(out time);
			}
		}

		[Obsolete("This property is obsolete; please use the Device property instead", false)]
		public string DeviceAddressStr
		{
			get { lock (this) { return new Device(null, m_Driver.DeviceAddress).AddressStr; } }
			set { lock (this) { m_Driver.DeviceAddress = new Device(null, value).Address; } }
		}

		[Obsolete("This function no longer needs to be called; the constructor takes care of all necessary initialization.", false)]
		public bool Init()
		{
			if (initialized)
				return true;
			Initialize();
			return true;
		}

		[Obsolete("This method is obsolete; please use the ConnectedMode property instead", false)]
		public ErrorCode GetConnectedMode(out ConnectedOpMode opMode)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetOperatingMode(out opMode);
			}
		}

		[Obsolete("This method is obsolete; please use the DisconnectedMode property instead", false)]
		public ErrorCode SetDisconnectedOpMode(DisconnectedOpMode mode)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetDisconnectedOpMode(mode);
			}
		}

		[Obsolete("This method is obsolete; please use the DisconnectedMode property instead", false)]
		public ErrorCode GetDisconnectedOpMode(out DisconnectedOpMode mode)
		{
			lock (this)
			{
				// mode gets a value before the check so the out parameter is assigned even if
				// CheckForConnected throws.
				mode = DisconnectedOpMode.TAG_STORE;
				CheckForConnected();
				return m_Driver.GetDisconnectedOpMode(out mode);
			}
		}

		[Obsolete("This method is obsolete; please use the BuzzerEnabled property instead", false)]
		public ErrorCode SetBuzzer(bool enabled)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetBuzzer(enabled);
			}
		}

		[Obsolete("This method is obsolete; please use the BuzzerEnabled property instead", false)]
		public ErrorCode GetBuzzer(out bool enabled)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetBuzzer(out enabled);
			}
		}

		[Obsolete("This method is obsolete; please use the RfidProtocol property instead", false)]
		public ErrorCode SetProtocol(RFIDProtocol protocol)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetProtocol(protocol);
			}
		}

		[Obsolete("This method is obsolete; please use the RfidProtocol property instead", false)]
		public ErrorCode GetProtocol(out RFIDProtocol protocol)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetProtocol(out protocol);
			}
		}

		[Obsolete("Please use the individual IDBlue™ configuration properties", false)]
		public ErrorCode GetSessionConfig(out Configuration conf)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.GetSessionConfig(out conf);
			}
		}

		[Obsolete("This method is obsolete, please use the device properties to configure the IDBlue™ device")]
		public ErrorCode SetSessionConfig(Configuration conf)
		{
			lock (this)
			{
				CheckForConnected();
				return m_Driver.SetSessionConfig(conf);
			}
		}

		/// <summary>
		/// Reads the driver's stack information without a lock or a connection check.
		/// </summary>
		public string StackInformation
		{
			get { return m_Driver.StackInformation; }
		}
	}
}
