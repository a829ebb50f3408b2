using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue
{
    /// <summary>
    /// Method of connecting to the IDBlue™ device
    /// </summary>
    public sealed class IDBlueNET : IDisposable
    {
        // internal driver variables
        private bool initialized = false;
        private IDBlueConnectionMethod m_ConnectionMethod = IDBlueConnectionMethod.Bluetooth;
        private IDBlueDriver m_Driver = null;
        private DeviceManagement m_Management = null;
        private InvokeForm invokeFrm = null;
        private DeviceActivated m_onDeviceActivated;
        private DeviceDeactivated m_onDeviceDeactivated;
        private DeviceEvent m_onConnectFailed;
        private SearchComplete m_onSearchComplete;
        private AsyncRead m_onAsyncRead;
        private AsyncWrote m_onAsyncWrote;
        private AsyncTagID m_onAsyncTagID;
        private ButtonPressed m_onButtonPressed;
        private AsyncTagEvent m_onAsyncTagEvent;
        private bool constructed = false;
        private bool disposed = false;
        /// <summary>
        /// Event triggered when the IDBlue™ device is activated; this will happen after a call to the BeginConnection method, or when the device becomes available after a successful call to the AutoConnect member function
        /// </summary>
        public event DeviceActivated OnDeviceActivated 
        { 
            // Synchronized accessors lock on this instance, the same monitor the public members
            // take with lock(this). Subscribing or unsubscribing therefore waits until any driver
            // call in progress has returned.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onDeviceActivated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onDeviceActivated -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device has been deactivated; DO NOT do any IDBlue™ operations after this event is triggered, as they will fail
        /// </summary>
        public event DeviceDeactivated OnDeviceDeactivated 
        { 
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onDeviceDeactivated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onDeviceDeactivated -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device fails to connect
        /// </summary>
        public event DeviceEvent OnConnectFailed 
        { 
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onConnectFailed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onConnectFailed -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device has completed a Bluetooth discovery operation. 
        /// <see cref="StartDeviceSearch"/>
        /// </summary>
        public event SearchComplete OnSearchComplete 
        { 
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onSearchComplete += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onSearchComplete -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device receives an asynchronous notification that a block has been read
        /// </summary>
        public event AsyncRead OnAsyncRead 
        { 
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onAsyncRead += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onAsyncRead -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device receives an asynchronous notification that a block has been written
        /// </summary>
        public event AsyncWrote OnAsyncWrote 
        { 
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onAsyncWrote += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onAsyncWrote -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device receives an asynchronous notification that a tag has been detected.
        /// </summary>
        public event AsyncTagID OnAsyncTagID 
        { 
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_onAsyncTagID += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_onAsyncTagID -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device receives an asynchronous notification that the device's trigger has been pulled.
        /// </summary>
        public event ButtonPressed OnAsyncButtonPress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.m_onButtonPressed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.m_onButtonPressed -= value; }
        }
        /// <summary>
        /// Event triggered when the IDBlue™ device receives an asynchronous notification that a range of blocks has been read
        /// </summary>
        public event AsyncTagEvent OnAsyncReadBlocks
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.m_onAsyncTagEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.m_onAsyncTagEvent -= value; }
        }

        /// <summary>
        /// This property allows direct access to the asynchronous response buffer of the IDBlue™ device.  This is provided for debugging purposes only, and may not work in a future version.
        /// </summary>
        public DataBuffer AsyncData
        {
            // No connection check here: the buffer can be read while the reader is disconnected.
            get 
            {
                // get synchronization lock
                lock (this)
                {
                    return m_Driver.AsyncBuffer;
                }
            }
        }
        /// <summary>
        /// This property is obsolete, but is provided for backwards compatibility.  Please use the IsConnected property instead.
        /// </summary>
        [Obsolete("Please use the IsConnected property instead")]
        public bool ReaderActivated
        {
            get 
            {
                // get synchronization lock
                lock(this) 
                {
                    // Reads the same driver flag as IsConnected.
                    return m_Driver.ReaderActivated; 
                }
            }
        }
        /// <summary>
        /// Boolean property that indicates whether the IDBlue™ device is currently connected to the application 
        /// </summary>
        public bool IsConnected
        {
            // This is the condition CheckForConnected tests. If it is false, every device command
            // and device setting property throws.
            get
            {
                // get synchronization lock
                lock (this)
                {
                    return m_Driver.ReaderActivated;
                }
            }
        }
        /// <summary>
        /// This property provides access to the current connection method employed by the IDBlue™ class
        /// </summary>
        public IDBlueConnectionMethod ConnectionMethod
        {
            get
            {
                // get synchronization lock
                lock (this)
                {
                    return m_ConnectionMethod;
                }
            }
        }
        /// <summary>
        /// Serial port that the IDBlue™ device will use, typically '3' for Windows CE devices, and '1' on Windows XP.
        /// </summary>
        public int SerialPort 
        { 
            // The serial port can be read and set without a connection, unlike the device settings
            // properties below.
            get 
            {
                // syncronously get serial port
                lock (this)
                {
                    return m_Driver.CommPort;
                }
            }
            set
            {
                // syncronously set serial port
                lock(this)
                {
                    m_Driver.CommPort = value;
                }
            }
        }
        /// <summary>
        /// This property returns an object that lets an application manage the device discovery and bonding process
        /// </summary>
        public DeviceManagement Management
        {
            get
            {
                // syncronously return management object
                lock (this)
                {
                    return m_Management;
                }
            }
        } 
        /// <summary>
        /// This property sets the IDBlue™ device that the application will have a Bluetooth connection with.  You cannot change the target device once a connection is established.  A zero length array indicates that the first available reader in range should be used.
        /// </summary>
        public byte[] DeviceAddress 
        { 
            get 
            {
                // get synchronization lock
                lock (this)
                {
                    // No connection check, so the target address can be changed before
                    // BeginConnection is called.
                    return m_Driver.DeviceAddress;
                }
            }
            set
            {
                // get synchronization lock
                lock (this)
                {
                    m_Driver.DeviceAddress = value;
                }
            }
        }

        /// <summary>
        /// This property sets the IDBlue™ device that the application will have a Bluetooth connection with.  You cannot change the target device once a connection is established.  A zero length array indicates that the first available reader in range should be used.
        /// </summary>
        public string Device
        {
            // Only the driver read happens under the lock. The string conversion runs after the
            // lock is released.
            get
            {
                // locally used array
                byte[] address;

                // get synchronization lock
                lock (this)
                {
                    // get address from driver
                    address = m_Driver.DeviceAddress;
                }

                // convert to string for output
                return new Device(null, address).AddressStr;
            }
            set
            {
                // get synchronization lock
                lock (this)
                {
                    // convert to array format for input
                    m_Driver.DeviceAddress = new Device(null, value).Address;
                }
            }
        }

        /// <summary>
        /// PIN starts as "0000". The setter rejects null and strings longer than 16 characters: a
        /// 16-character PIN is accepted and a 17-character one throws ArgumentException. An empty
        /// string passes the check.
        /// </summary>
        private string _pin = "0000";
        /// <summary>
        /// The PIN required to bond to the Bluetooth firmware.  This is an ASCII String no more than 16 bytes in length.  To change the PIN code requires re-connection to the device.
        /// </summary>
        public string PIN
        {
            get 
            {
                // get synchronization lock
                lock (this)
                {
                    return _pin;
                }
            }
            set 
            {
                // get synchronization lock
                lock (this)
                {
                    // check parameter
                    if (value == null || value.Length > 16)
                    {
                        // abort with exception
                        throw new ArgumentException("Error: PIN must be less than or equal to 16 digits");
                    }
                    // set internal variable, and the driver's, which connecting uses
                    _pin = value;
                    m_Driver.pinCode = value;
                }
            }
        }

        /// <summary>
        /// Default Constructor for the IDBlue™ class, that let's you specify a connection method
        /// </summary>
        /// <param name="connectionMethod">
        /// Method of connecting to the IDBlue™ device 
        /// <see cref="IDBlueConnectionMethod"/>
        /// </param>
        public IDBlueNET(IDBlueConnectionMethod connectionMethod)
        {
            // replace serial connection method with default one
            if (connectionMethod == IDBlueConnectionMethod.SerialIO)
            {
                // redirect connection method to native serial implementation
                connectionMethod = IDBlueConnectionMethod.Serial;
            }
            // replace Bluetooth connection method with default one
            if (connectionMethod == IDBlueConnectionMethod.Bluetooth)
            {
                // get the default Bluetooth connection method based on the operating environment
                connectionMethod = this.GetDefaultConnectionMethod();
            }
            // save this connection method for future reference
            m_ConnectionMethod = connectionMethod;
            // do normal initialization
            this.Initialize();
            // record that this object has been constructed and connected
            constructed = true;
        }

        /// <summary>
        /// Picks the Bluetooth stack from the platform. Baracoda is used unless the host is Windows
        /// CE with major version 5 or higher. For example, CE 4.2 gets Baracoda and CE 5.0 gets
        /// Franson; a desktop OS always gets Baracoda.
        /// </summary>
        private IDBlueConnectionMethod GetDefaultConnectionMethod()
        {
            // conservative connection method
            IDBlueConnectionMethod connectionMethod = IDBlueConnectionMethod.Baracoda;
            // get the platform information
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            // determine whether the operating system is as expected
            if ((osInfo.Platform == PlatformID.WinCE) && (osInfo.Version.Major >= 5))
            {
                // default to the inbuilt Franson Bluetooth implementation
                connectionMethod = IDBlueConnectionMethod.Franson;
            }
            // return the connection method
            return connectionMethod;
        }

        /// <summary>
        /// This is a default constructor for the IDBlue Namespace.  It will call the constructor that takes an IDBlueConnectionMethod parameter, with the connection method defaulting to Bluetooth.
        /// </summary>
        public IDBlueNET()
            : this(IDBlueConnectionMethod.Bluetooth)
        {
        }

        /// <summary>
        /// This destructor closes all communications and releases allocated Bluetooth resources.  It is identical to calling Dispose.
        /// </summary>
        ~IDBlueNET()
        {
            // release resources
            Dispose(false);
        }

        /// <summary>
        /// This method closes all communications and releases allocated Bluetooth resources.
        /// </summary>
        public void Dispose()
        {
            // actually do work in dispose
            if (constructed)
            {
                // release resources
                Dispose(true);
                // The finalizer is suppressed only after an explicit Dispose on a fully
                // constructed object. If the constructor threw, constructed stays false and
                // Dispose does nothing here.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// This internal method actually does the Dispose logic
        /// <see cref="Dispose()"/>
        /// </summary>
        /// <param name="disposing">This is set to true to indicate that the Dispose method has been called</param>
        private void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls, explicit or from the finalizer,
            // no-ops. The driver is disposed at most once through this path.
            if (!disposed)
            {
                    // clean up references, let GC do the work
                    this.m_onDeviceDeactivated = null;
                    this.m_onDeviceActivated = null;
                    this.m_onSearchComplete = null;
                    this.m_onAsyncRead = null;
                    this.m_onAsyncWrote = null;
                    this.m_onAsyncTagID = null;
                    // The relays stay on the process-wide InvokeForm, so every handler is
                    // dropped: a disposed instance must not answer another's events.
                    this.m_onButtonPressed = null;
                    this.m_onAsyncTagEvent = null;
                    this.m_onConnectFailed = null;
                // cleanup protocol layer
                if (m_Driver != null) 
                {
                    m_Driver.Dispose(); 
                }
            }
            // The flag is set even when m_Driver is null, so a half-built object is still marked
            // disposed.
            disposed = true;
        }
        /// <summary>
        /// This private method initializes the driver into this class
        /// </summary>
        private void Initialize() 
        {
            // Order matters here. The driver must exist before DeviceManagement wraps it and
            // before its events are hooked. initialized becomes true only if every step succeeds.
            // Any exception other than IDBlueInitException is wrapped in one, so callers of the
            // constructor see a single exception type.
            try
            {
                // initialize driver function
                m_Driver = new IDBlueDriver(this.m_ConnectionMethod);
                // initialize management drived
                m_Management = new DeviceManagement(m_Driver);
                // set up event manager
                m_Driver.OnDeviceActivated += new Lowlevel.DeviceActivated(m_Driver_OnDeviceActivated);
                // These driver events are subscribed directly, so their handlers run on whatever
                // thread the driver raises them on.
                m_Driver.OnDeviceDeactivated += new Lowlevel.DeviceDeactivated(m_Driver_OnDeviceDeactivated);
                m_Driver.OnSearchComplete += new Lowlevel.SearchComplete(m_Driver_OnSearchComplete);
                m_Driver.OnConnectFailed += new EventHandler(m_Driver_OnConnectFailed);
                // initialize invisible form that propogates events when CE app is not in the foreground
                this.invokeFrm = InvokeForm.GetInstance();
                // hide that form in case we're running on a desktop
                this.invokeFrm.Hide();
                // set Invoke events for cross-thread InvokeRequired
                this.invokeFrm.OnAsyncReadBlock += new AsyncReadBlock(m_Driver_OnAsyncReadBlock);
                // Read, write, tag and button notifications go through the shared InvokeForm
                // rather than the driver. That lets them be raised through the form's message
                // handling even when the application is not in the foreground.
                this.invokeFrm.OnAsyncWroteBlock += new AsyncWroteBlock(m_Driver_OnAsyncWroteBlock);
                this.invokeFrm.OnAsyncTagIdRead += new AsyncTagIdRead(m_Driver_OnAsyncTagIdRead);
                this.invokeFrm.OnAsyncButtonPress += new AsyncButtonPress(invokeFrm_OnAsyncButtonPress);
                this.invokeFrm.OnAsyncReadBlocks += new AsyncDriverTagEvent(m_Driver_OnAsyncReadBlocks);
                // set driver property
                byte[] emptyAddress = new byte[6];
                // The driver address starts as a six-byte array, the length of a 48-bit Bluetooth
                // address, before any DeviceAddress or Device setter replaces it.
                m_Driver.DeviceAddress = emptyAddress;
                // record successful initialization
                initialized = true;
            }
            catch (Exception e)
            {
                // log any initialization exception
                Common.Utils.Logging.Instance.error(e.ToString());
                // whether we initialized the exception or not, wrap in setting exception error
                if (e is IDBlueInitException)
                {
                    // rethrow as is
                    throw;
                }
                else
                {
                    // throw nice and specific
                    throw new IDBlueInitException("Initialization error; see inner exception for details", e); 
                }
            }
        }

        /// <summary>
        /// This method starts establishing the Bluetooth connection to the IDBlue™ device; the OnDeviceActivated event is triggered once the connection is available
        /// </summary>
        /// <returns>An ErrorCode enum indicating whether the connection attempt was started</returns>
        public ErrorCode BeginConnection()
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.Activate();
            }
        }

        /// <summary>
        /// This method closes the Bluetooth connection to the IDBlue™ device
        /// </summary>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode Disconnect()
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.Deactivate();
            }
        }

        /// <summary>
        /// This method enables or disables automatic connection to the IDBlue™ device when it becomes available
        /// </summary>
        /// <param name="enable">Set to true to enable automatic connection, false to disable it</param>
        /// <returns>true if the setting was applied</returns>
        public bool AutoConnect(bool enable)
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.AutoConnect(enable);
            }
        }

        /// <summary>
        /// This method bonds the host to the IDBlue™ device with the given Bluetooth address
        /// </summary>
        /// <param name="address">The Bluetooth address of the device to bond with</param>
        /// <param name="pinCode">The PIN used for bonding</param>
        /// <returns>true if the bond was established</returns>
        public bool Bond(byte[] address, string pinCode)
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.Bond(address, pinCode);
            }
        }

        /// <summary>
        /// This method removes the bond between the host and the IDBlue™ device with the given Bluetooth address
        /// </summary>
        /// <param name="address">The Bluetooth address of the device to remove the bond from</param>
        /// <returns>true if the bond was removed</returns>
        public bool UnBond(byte[] address)
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.UnBond(address);
            }
        }

        /// <summary>
        /// This method starts a Bluetooth discovery of IDBlue™ devices in range; the OnSearchComplete event is triggered when it has finished
        /// </summary>
        /// <returns>true if the search was started</returns>
        public bool StartDeviceSearch()
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.StartDeviceSearch();
            }
        }

        /// <summary>
        /// This method stops a running Bluetooth discovery
        /// </summary>
        public void StopDeviceSearch()
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                m_Driver.StopDeviceSearch();
            }
        }

        /// <summary>
        /// This method returns the devices found by the Bluetooth discovery
        /// </summary>
        /// <returns>An array of the discovered devices</returns>
        public Device[] GetDevices()
        {
            // get synchronization lock
            lock (this)
            {
                // pass call to driver
                return m_Driver.GetDevices();
            }
        }

        /// <summary>
        /// This method tells the IDBlue™ device that the application starts a series of commands
        /// </summary>
        /// <returns>true if the device accepted the indication</returns>
        public bool BeginCommands()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // pass call to driver
                ErrorCode retVal = m_Driver.IndicateReactiveStart();
                // report success
                return retVal == ErrorCode.Success;
            }
        }

        /// <summary>
        /// This method tells the IDBlue™ device that the application has finished a series of commands
        /// </summary>
        /// <param name="isError">Set to true if the series of commands ended with an error</param>
        /// <returns>true if the device accepted the indication</returns>
        public bool EndCommands(bool isError)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // pass call to driver
                ErrorCode retVal = m_Driver.IndicateReactiveStop(isError);
                // report success
                return retVal == ErrorCode.Success;
            }
        }

        /// <summary>
        /// This method scans for media attach to IDBlue tag reader, returns identifier of any tag it judges to be valid for protocol
        /// </summary>
        /// <param name="selMediaObject">This output parameter holds all selected tags returned by the device</param>
        /// <returns>Error code if scan in progress, attempt to find new media already resulted in an error, or some other error occurs; else zero based ErrorCode.Success value</returns>
        public ErrorCode ScanMediaId(out SelectMediaObject selMediaObject)
        {
            // This initial value never reaches the caller. It is either replaced by the driver's
            // result, or CheckForConnected throws first.
            ErrorCode retVal = ErrorCode.MediaNotFound;
            // get synchronization lock
            lock(this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // pass call to driver
                retVal = m_Driver.ScanTagId(out selMediaObject);
            }
            // return the responding RFID media.
            return retVal;
        }


        /// <summary>
        /// This read method only allows reading from the first RFID media found on the protocol; it overload will be removed in the near future, please use the methods that define the search behavior to be used
        /// </summary>
        /// <param name="index">The index of the block to read</param>
        /// <param name="data">The data the block was read into, if a successful status is returned from the ReadBlock method</param>
        /// <returns>An ErrorCode enum indicating success or failure of the operation</returns>
        public ErrorCode ReadBlock(int index, out Block data)
        {
            // dummy parameter
            byte[] dummy;
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform read operation according to config operating mode
                return m_Driver.ReadBlock(out dummy, m_Driver.protocol.AnyInTag, index, out data);
            }
        }

        /// <summary>
        /// This method reads a block from RFID media, as opposed to directly from the IDBlue™ device.
        /// </summary>
        /// <param name="tagId">The ID of the media to read the block from</param>
        /// <param name="index">The block to read</param>
        /// <param name="data">The data that the block was read into</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode ReadBlock(byte[] tagId, int index, out Block data)
        {
            // dummy parameter
            byte[] dummy;
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform read operation according to config operating mode
                return m_Driver.ReadBlock(out dummy, tagId, index, out data);
            }
        }

        /// <summary>
        /// This read method only allows reading from the first RFID media found on the protocol; it overload will be removed in the near future, please use the methods that define the search behavior to be used
        /// </summary>
        /// <param name="index">Index of the block to read from the RFID media</param>
        /// <param name="data">The data that was read</param>
        /// <param name="tagId">The ID of the tag that the data was read from</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode ReadBlock(int index, out Block data, out byte[] tagId)
        {
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // do read operation
                return m_Driver.ReadBlock(out tagId, m_Driver.protocol.AnyInTag, index, out data);
            }
        }
        /// <summary>
        /// This write method only allows writing to the first RFID media found on the protocol; it overload will be removed in the near future, please use the methods that define the search behavior to be used
        /// </summary>
        /// <param name="index">Index of the block to write to the RFID media</param>
        /// <param name="data">The data to be written to the RFID tag</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode WriteBlock(int index, Block data)
        {
            // dummy parameter
            byte[] dummy;
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform write operation according to config operating mode
                return m_Driver.WriteBlock(out dummy, m_Driver.protocol.AnyInTag, index, data);
            }
        }
        /// <summary>
        /// This method writes a block to RFID media, as opposed to directly to the IDBlue™ device.
        /// </summary>
        /// <param name="tagId">The identification of the tag media to write the block to</param>
        /// <param name="index">The block to write</param>
        /// <param name="data">The data to write into the block</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode WriteBlock(byte[] tagId, int index, Block data)
        {
            // dummy parameter
            byte[] dummy;
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform write operation according to config operating mode
                return m_Driver.WriteBlock(out dummy, tagId, index, data);
            }
        }

        /// <summary>
        /// This write method only allows writing to the first RFID media found on the protocol; it overload will be removed in the near future, please use the methods that define the search behavior to be used
        /// </summary>
        /// <param name="index">Index of the block to write to the RFID media</param>
        /// <param name="data">The data to be written to the RFID tag</param>
        /// <param name="tagId">The ID of the tag media that the block was written to</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode WriteBlock(int index, Block data, out byte[] tagId)
        {
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform write operation according to config operating mode
                return m_Driver.WriteBlock(out tagId, m_Driver.protocol.AnyInTag, index, data);
            }
        }
        /// <summary>
        /// This method writes a group of sequential blocks to RFID media, starting at a given index
        /// </summary>
        /// <param name="index">The index of the block to start writing at</param>
        /// <param name="blockArray">An ArrayList of blocks that should be written</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode WriteBlocks(int index, ArrayList blockArray)
        {
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform write operation
                return m_Driver.protocol.WriteBlocks(index, blockArray);
            }
        }
        /// <summary>
        /// This method writes a group of sequential blocks to a specific RFID media, starting at a given index
        /// </summary>
        /// <param name="tagId">The media that should be written to</param>
        /// <param name="index">The index of the block to start writing at</param>
        /// <param name="blockArray">An ArrayList of blocks that should be written</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray)
        {            
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform write operation
                return m_Driver.protocol.WriteBlocks(tagId, index, blockArray);
            }
        }
        /// <summary>
        /// This write method blocks the application's thread until the operation is completed, but writes to blocks over a range
        /// </summary>
        /// <param name="index">The index of the block to start writing at</param>
        /// <param name="blockArray">An ArrayList of blocks that should be written</param>
        /// <param name="tagId">The ID of the media that the blocks were written to</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // init output parameter
                tagId = null;
                // perform write operation
                return m_Driver.protocol.WriteBlocks(index, blockArray, out tagId);
            }
        }
        /// <summary>
        /// This method reads a group of sequential blocks from RFID media, starting at a given index
        /// </summary>
        /// <param name="index">The index of the block to start reading at</param>
        /// <param name="count">The number of blocks to read</param>
        /// <param name="blockArray">An ArrayList of blocks that was read; do not alter or manipulate this array while the IDBlue™ operation is in progress</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // init output parameter
                blockArray = null;
                // perform read operation
                return m_Driver.protocol.ReadBlocks(index, count, out blockArray);
            }
        }
        /// <summary>
        /// This method reads a group of sequential blocks, starting at a given index, of specific RFID media
        /// </summary>
        /// <param name="tagId">The media to be read from</param>
        /// <param name="index">The index of the block to start reading at</param>
        /// <param name="count">The number of blocks to read</param>
        /// <param name="blockArray">An ArrayList of blocks that was read; do not alter or manipulate this array while the IDBlue™ operation is in progress</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode ReadBlocks(byte[] tagId, int index, int count, out ArrayList blockArray)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform read operation
                return m_Driver.protocol.ReadBlocks(tagId, index, count, out blockArray);
            }
        }
        /// <summary>
        /// This read method blocks the application's thread until the operation is completed, but reads from blocks over a range
        /// </summary>
        /// <param name="index">The index of the block to start reading at</param>
        /// <param name="count">The number of blocks to read</param>
        /// <param name="blockArray">An ArrayList of blocks that was read; do not alter or manipulate this array while the IDBlue™ operation is in progress</param>
        /// <param name="tagId">The ID of the media that was read from</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // init output parameter
                tagId = null;
                blockArray = null;
                // perform read operation
                return m_Driver.protocol.ReadBlocks(index, count, out blockArray, out tagId);
            }
        }
        /// <summary>
        /// This method retrieves information about the tag from non-standard tags that implement it.  All tags are suppose to have it according to ISO/IEC, but some tags are non-standard or are able to block access to those blocks, and do not implement it.
        /// </summary>
        /// <param name="tagId">This parameter only exists because the method has the same signature as the existing method for legacy compatibility.</param>
        /// <param name="tagInfo">This output parameter holds the information extracted from the tag.  If available, it will contain at least the DSFID byte and AFI byte.  If requested, it will store the block length and last block information</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode GetTagInfo(byte[] tagId, out TagInformation tagInfo)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform read operation
                return m_Driver.GetTagInfo(tagId, out tagInfo);
            }
        }
        /// <summary>
        /// This method retrieves information about the tag from non-standard tags that implement it.  All tags are suppose to have it according to ISO/IEC, but some tags are non-standard or are able to block access to those blocks, and do not implement it.
        /// This overload is provided for backwards compatibility only, and discards information about the ID of the card that is operated on
        /// </summary>
        /// <param name="tagInfo">This output parameter holds the information extracted from the tag.  If available, it will contain at least the DSFID byte and AFI byte.  If requested, it will store the block length and last block information</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode GetTagInfo(out TagInformation tagInfo)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform read operation
                return m_Driver.GetTagInfo(m_Driver.protocol.AnyInTag, out tagInfo);
            }
        }
 
        /// <summary>
        /// Many applications need to know the length of a Tag Id for the selected Media.  This static method will look up that value in a table based on the type of class that is passed.
        /// </summary>
        /// <param name="protocol">Index of the media type to look-up</param>
        /// <returns>Returns the length of the Tag Id for the specified media.</returns>
        public static int LookupTagIdLength(RFIDProtocol protocol)
        {
            // get the protocol class instance
            IRfidProtocol prot = IRfidProtocol.GetProtocolByType(protocol);
            // Static and needs no connection: the length comes from the protocol's class, not from
            // the reader.
            return (prot.TagIdLength);
        }
 
        /// <summary>
        /// This method locks a block in RFID media; please ensure that the block being locked is not the last block.
        /// </summary>
        /// <param name="blockIndex">The index of the block to lock</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode LockBlock(int blockIndex)
        {
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform lock operation
                return m_Driver.LockBlock(m_Driver.protocol.AnyInTag, blockIndex);
            }
        }
        /// <summary>
        /// This method locks a block in a specific RFID media; please ensure that the block being locked is not the last block.
        /// </summary>
        /// <param name="tagId">The ID of the media to lock a block in</param>
        /// <param name="blockIndex">The index of the block to lock</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode LockBlock(byte[] tagId, int blockIndex)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform lock operation
                return m_Driver.LockBlock(tagId, blockIndex);
            }
        }
        /// <summary>
        /// This method issues a request to the device to begin the process of asynchronously seeking Tag Ids.  The AsyncBuffer object is null in this mode, as all activity notifications are transmitted by events.
        /// </summary>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode BeginSelectTagId()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.BeginSelectTagId();
            }
        }
        /// <summary>
        /// This method causes a read operation to the first block of memory of the RFID media in range asynchronously.  When this operation is in progress, the AsyncWaitHandle becomes available, and the AsyncData property holds the content of the block when the operation is complete, as the device returns the data.
        /// </summary>
        /// <param name="blockIndex">The index of the block to read</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode BeginReadBlock(int blockIndex)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.BeginReadBlock(blockIndex);
            }
        }
        /// <summary>
        /// This method causes the IDBlue™ device to write a block to the first media in range; this operates asynchronously, and the data written will be an ArrayList of Block objects
        /// </summary>
        /// <param name="blockIndex">The index to begin writing at</param>
        /// <param name="data">The block data to be written</param>
        /// <returns>An ErrorCode enum indicating whether the operation succeeded, or failed for some reason</returns>
        public ErrorCode BeginWriteBlock(int blockIndex, Block data)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.BeginWriteBlock(blockIndex, data);
            }
        }
        /// <summary>
        /// This method causes the IDBlue™ device to return control to the application as soon as the button is pressed
        /// </summary>
        /// <returns>An ErrorCode enum indicating whether the operation successfully started</returns>
        public ErrorCode BeginButtonPress()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.BeginButtonPress();
            }
        }
        /// <summary>
        /// This method causes the IDBlue™ device to read from a specified number of blocks from a specified index; the AsyncTagEvent event will be fired when the IDBlue™ device has returned the last block.
        /// </summary>
        /// <param name="index">The index to begin reading at</param>
        /// <param name="count">The number of blocks to read</param>
        /// <returns>An ErrorCode enum indicating whether the operation successfully started</returns>
        public ErrorCode BeginReadBlocks(int index, int count)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SetConnectedProperty(ConnectedOpMode.READ_BLOCKS, index, count);
            }
        }
        /// <summary>
        /// This method powers down the IDBlue™ device; it should be called before disconnecting the device's bluetooth connection. 
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode PowerDown()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.PowerDown();
            }
        }
        /// <summary>
        /// This method powers downs the device's Bluetooth Stack.  This cannot be done while the peer has a Bluetooth connection established.
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode TurnOffBluetooth()
        {
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.TurnOffBT(); 
            }
        }
        /// <summary>
        /// This method causes the IDBlue™ device to emit the specified sound
        /// </summary>
        /// <param name="type">The type of sound the IDBlue™ device should emit</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success on success</returns>
        public ErrorCode Beep(BeepType type)
        {
            // get synchronization lock
            lock (this) 
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.Beep(type); 
            }
        }
        /// <summary>
        /// This method resets the internal state of the IDBlue™ device; it is called after the device completes a task.
        /// </summary>
        /// <returns>An ErrorCode enum that signals whether the command succeeded</returns>
        public ErrorCode ResetState()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.ResetState();
            }
        }
        /// <summary>
        /// This method returns the status of the IDBlue™ peer
        /// </summary>
        /// <param name="status">The IDBlue™ device's current status, <see cref="IDBlueStatus"/></param>
        /// This status bitmap contains the following:<br />
        /// - Bits 0 through 2 : Operating Mode:<br />
        ///   - (000b) : IDBlue - Boot Mode<be />
        ///   - (001b) : IDBlue - Status Mode<br />
        ///   - (010b) : IDBlue - Command Mode<br />
        ///   - (011b) : IDBlue - General Query (Erase All, Power Off, Beep, BT Disable)<be />
        ///   - (111b) : IDBlue - Memory Device Mode (Disconnected Mode only)<br />
        /// - Bit 3 (08hex) : Command Error:<br />
        ///   - (0b) : OK<br />
        ///   - (1b) : Command Error<br />
        /// - Bit 4 (10hex) : Read Error:<br />
        ///   - (0b) : OK<br />   
        ///   - (1b) : Read Error (Disconnected Mode only)<br />
        /// - Bit 5 (20hex) : Message Buffer:<br />
        ///   - (0b) : Empty<br />
        ///   - (1b) : Content Available<br />
        /// - Bit 6 (40hex) : Packet Buffer:<br />
        ///   - (0b) : Empty<br />
        ///   - (1b) : Packet Available<br />
        /// - Bit 7 (80hex) : Master/Slave Session Status:<br />
        ///   - (0b) : Session is established<br />
        ///   - (1b) : No Bluetooth link with Host<br />
        /// 
        /// In Memory Device (Disconnected) Mode, the following operating modes are defined:<br />
        /// - (000b) : Disconnected Mode, Inactive and not logging<br />
        /// - (001b) : Disconnected Mode, Inactive and logging<br />
        /// - (010b) : Disconnected Mode, Warning status, Inactive and not logging, (Disconnected Mode warning cannot be triggered unless Bluetooth connection to host is established and these warnings are stored in the device to be dealt with later - BT warning and No ID connection, for example)<br />
        /// - (011b) : Disconnected Mode, Warning status, Inactive and logging, (Disconnected Mode warning cannot be triggered unless Bluetooth connection to host is established and these warnings are stored in the device to be dealt with later - BT warning and No ID connection, for example)<br />
        /// - (100b) : Unrecoverable ID Access Control Error state<br /> 
        /// - (111b) : Disconnected Mode, Active<br />
        /// 
        /// Valid ISO Operating modes are: No Tag In Range, No Media Context, One Tag In Range, Many Tags In Range, Encryption Failure Status, Tag Programming Identification Status, Tag Change Information/Password, Tag Beep (continuous)<br />
        /// 
        /// Valid Selected Tag Information modes:<br />
        /// - Bit 0 (01hex) : Accessibility:<br />
        ///   - (0b) : OK, access to the selected tag interpreted to be accessible<br />
        ///   - (1b) : No Access Information return due to problem with data link between the optical operating head and the Media(changing media too quickly), or the tag adapter has not requested this information from the selected tag<br />
        /// - Bit 1 (02hex) : Encryption:<br />
        ///   - (0b) : No logic to decrypt selected tag information required at this time<br />
        ///   - (1b) : Logic to decrypt selected tag identification information is currently required<br />
        /// - Bit 2 (04hex) : Authentication:<br />
        ///   - (0b) : OK, no error detected after Encryption &amp; Decryption logic processing<br />
        ///   - (1b) : Error detected in Encryption and Decryption logic processing<br />
        /// - Bit 7 (80hex) : Update Media (Control Message received from Host):<br />
        ///   - (0b) : Update Media is not required<br />
        ///   - (1b) : Update  Media is required, copy internal variables to the media inventory data<br />
        ///     Host has enabled Encryption Logic flag <br />
        /// 
        /// Valid Command Execution States:<br />
        /// - Bit 0 (01hex) : Session Status:<br />
        ///   - (0b) : Session is established<br />
        ///   - (1b) : No Bluetooth link with this IDBlue™ device<br />
        /// - Bit 1 (02hex) : Settings:<br />
        ///   - (0b) : OK<br />
        ///   - (1b) : Command error<br /> 
        /// - Bit 2 (04hex) : Identification Operating Mode:<br />
        ///   - (0b) : Connected<br />
        ///   - (1b) : Disconnected<br />
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if the status was received, or ErrorCode.ERR_UNKNOWN_RESPONSE or ErrorCode.ERR_TIMEOUT</returns>
        public ErrorCode GetStatus(out IDBlueStatus status) 
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetStatus(out status);
            }
        }
        /// <summary>
        /// This method causes the IDBlue™ device to behave as if it's trigger was pulled; in connected mode, the device performs a synchronous read and does stuff with it; in disconnected mode, the device looks for RFID media and performs the selected stuff.
        /// </summary>
        /// <returns>An ErrorCode enum that signals whether the command succeeded</returns>
        public ErrorCode SimulateButtonPress()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SimulateButtonPress();
            }
        }
        /// <summary>
        /// This command puts the IDBlue™ device in scan mode look for tags, and it stays in that mode until data is requested, or the IDBlue™ device moves out of range
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode StartScan()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.EnableScan();
            }
        }
        /// <summary>
        /// This method causes the IDBlue™ device to cease scanning for new tags
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode StopScan()
        {
            // get synchronization lock
            lock (this)
            {
                // perform command
                return m_Driver.DisableScan();
            }
        }
        /// <summary>
        /// This method returns the number of tags stored in the IDBlue™ device's memory
        /// </summary>
        /// <param name="count">This output parameter will hold the number of tags that have been observed</param>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode GetTagCount(out int count)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // initialize using safe value
                count = 0;
                // perform command
                return m_Driver.GetTagCount(out count);
            }
        }
        /// <summary>
        /// This method returns the tag identification, and observance timestamp, of the requested tag instance
        /// </summary>
        /// <param name="index">Zero-based index of the tag instance requested by the application</param>
        /// <param name="tagRecord">This output parameter will hold the Tag object for the index requested by the application</param>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode GetTag(int index, out Tag tagRecord)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                //// initialize output parameter with safe value
                tagRecord = null;
                // perform command
                return m_Driver.GetTag(index, out tagRecord);	
            }
        }
        /// <summary>
        /// This method instructs the IDBlue™ device to clear all internally stored tag and timestamp pairs
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        public ErrorCode ClearTagList()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.ClearTagList();
            }
        }
        
        

        /// <summary>
        /// Throws IDBlueNotConnectedException instead of returning an ErrorCode. Every device
        /// command calls this first, so a disconnected reader surfaces as an exception, not as a
        /// return value. The public callers hold lock(this) while it runs.
        /// </summary>
        private void CheckForConnected()
        {
            // if we are not connected
            if (!m_Driver.ReaderActivated)
            {
                // throw an exception
                throw new IDBlueNotConnectedException("IDBlue™ does not have a Bluetooth connection to this application.");
            }
        }

        /// <summary>
        /// Unlike the public members, this does not take lock(this). Any synchronization is left to
        /// the caller.
        /// </summary>
        internal ErrorCode GetProperty(Property property, ref object propertyValue)
        {
            this.CheckForConnected();
            return this.m_Driver.GetProperty(property, ref propertyValue);
        }

        /// <summary>
        /// This property returns whether or not the IDBlue™ scanner is in a special mode that allows it to automatically search for RFID tags; this affects the behavior of 
        /// the ScanMediaId method.
        /// </summary>
        /// <returns>true if the IDBlue™ device searches for tags, false if the IDBlue™ device does not search for tags, only returns scanned data</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public bool ContinuousScanEnabled
        {
            // All device settings properties follow the same rule: take the lock, then throw
            // IDBlueNotConnectedException if the reader is not connected, for both get and set.
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.ContinuousModeEnabled;
                }
            }
            // Setting while disconnected throws before any value reaches the driver.
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.ContinuousModeEnabled = value;
                }
            }
        }

        /// <summary>
        /// This property returns whether or not the IDBlue™ scanner is in a special mode that requires timestamping of scans by the device; this affects the behavior of 
        /// the ScanMediaId method.
        /// </summary>
        /// <returns>true if the IDBlue™ device requires timestamps on tag scans, false if timestamps are not required</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public bool TimestampRequired
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.RequireTimestamp;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.RequireTimestamp = value;
                }
            }
        }

        /// <summary>
        /// This property returns the number of milliseconds between observing duplicates of the same tag; this affects the behavior of 
        /// the ScanMediaId method when in the special configuration that automatically scans for new tags when tags move out of range.
        /// </summary>
        /// <returns>The number of milliseconds between observing duplicates of a tag, any duplicate tag sightings within this window will be eliminated</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public int DuplicateElimination
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.DuplicateElimination;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.DuplicateElimination = value;
                }
            }
        }

        /// <summary>
        /// This property returns and sets whether the IDBlue™ device emits a beep when it successfully scans an RFID tag.
        /// </summary>
        /// <returns>true if the IDBlue™ device emits a beep when it successfully scans an RFID tag</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public bool BuzzerEnabled
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.BuzzerEnabled;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.BuzzerEnabled = value;
                }
            }
        }

        /// <summary>
        /// This property returns the number of milliseconds between forced (not first) observations of the same tag; this affects the behavior of 
        /// the ScanMediaId method when in the special configuration that automatically scans for new tags when tags move out of range.  The maximum value is 65535.
        /// </summary>
        /// <returns>The number of milliseconds between observing duplicates of a tag, any duplicate tag sightings within this window will be quietly ignored</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public int ContinuousScanTimeout
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.ContinuousScanTimeout;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.ContinuousScanTimeout = value;
                }
            }
        }


        /// <summary>
        /// This property returns and sets the number of blocks the IDBlue™ device operates on.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public int BlockCount
        {
            get 
            {
                // lock access to this object instance
                lock (this) 
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.BlockCount; 
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.BlockCount = value;
                }
            }
        }

        /// <summary>
        /// This property returns the index of the block the IDBlue™ device will read from or write to.  This index is Zero-based.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown</returns>
        public int BlockIndex 
        {
            get 
            {
                // lock access to this object instance
                lock (this) 
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.BlockIndex; 
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.BlockIndex = value;
                }
            }
        }

        /// <summary>
        /// This property returns the data the IDBlue™ device will write to a block on RFID media.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public byte[] BlockData 
        {
            get 
            {
                // lock access to this object instance
                lock (this) 
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.BlockData; 
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.BlockData = value;
                }
            }
        }

        /// <summary>
        /// This property defines the mode of operation used by the IDBlue™ device when it has a Bluetooth connection to the host application.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown</returns>
        public ConnectedOpMode ConnectedMode
        {
            get
            {
                // get synchronization lock
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return this.m_Driver.ConnectedMode;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.ConnectedMode = value;
                }
            }
        }
        /// <summary>
        /// This method sets the active connected mode (mode of operation used by the IDBlue™ device when it has a Bluetooth connection to the host application)
        /// </summary>
        /// <param name="mode">The mode of operation that the IDBlue™ device should enter.</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        public ErrorCode SetConnectedMode(ConnectedOpMode mode)
        {
            // holds response
            ErrorCode retVal;
            // get synchronization lock
            lock (this) 
            {
                //  check whether the IDBlue is connected
                this.CheckForConnected();
                // pass call to driver
                retVal = m_Driver.SetConnectedProperty(mode);
            }
            // return response of command
            return retVal;
        }
        /// <summary>
        /// This method is used to change the mode of operation of the IDBlue™ device when it is connected to the host application by Bluetooth.
        /// </summary>
        /// <param name="mode">The mode of operation that the IDBlue™ device should enter.</param>
        /// <param name="index">For those modes that alter the state of a specific block, this is the index of the block that is operated on</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        public ErrorCode SetConnectedMode(ConnectedOpMode mode, int index)
        {
            // holds response
            ErrorCode retVal;
            // get synchronization lock
            lock (this)
            {
                //  check whether the IDBlue is connected
                this.CheckForConnected();
                // pass call to driver
                retVal = m_Driver.SetConnectedProperty(mode, index);
            }
            // return response of command
            return retVal;
        }
        /// <summary>
        /// This method is used to change the mode of operation of the IDBlue™ device when it is connected to the host application by Bluetooth.
        /// </summary>
        /// <param name="mode">The mode of operation that the IDBlue™ device should enter.</param>
        /// <param name="index">For those modes that alter the state of a specific block, this specifies the block index</param>
        /// <param name="data">For those modes that write data rather than just modify state, this is the data that is used when writing</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        public ErrorCode SetConnectedMode(ConnectedOpMode mode, int index, Block data)
        {
            // holds response
            ErrorCode retVal;
            // get synchronization lock
            lock (this)
            {
                //  check whether the IDBlue is connected
                this.CheckForConnected();
                // pass call to driver            
                retVal = m_Driver.SetConnectedProperty(mode, index, 0, data);
            }
            // return response of command
            return retVal;
        }

        /// <summary>
        /// This property defines the mode of operation of the IDBlue™ device when it does not have a Bluetooth connection to the host application.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown</returns>
        public DisconnectedOpMode DisconnectedMode
        {
            get
            {
                // get synchronization lock
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return this.m_Driver.DisconnectedMode;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.DisconnectedMode = value;
                }
            }
        }

        /// <summary>
        /// This property defines the type of RFID protocol that is being used to interface with RFID media and tags.<br />
        /// Each protocol can have specific characteristics, such as an ID length or a maximum block length.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        /// <seealso cref="Jalsavex.IDBlue.Common.Protocols.IRfidProtocol"/>
        public RFIDProtocol RfidProtocol
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.RfidProtocol;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.RfidProtocol = value;
                }
            }
        }

        /// <summary>
        /// This property returns and sets the current time on the IDBlue™ device. The time can be read and written at anytime.
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public DateTime Timestamp
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.Timestamp;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    m_Driver.Timestamp = value;
                }
            }
        }

        /// <summary>
        /// This property defines the duration of inactivity before the IDBlue™ device will power down.  The device will not power down during RFID media activity, and the timeout restarts after each RFID media activity has ended.
        /// The maximum value is 65535, while the minimum value is 10
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public int DeviceTimeout
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.DeviceTimeout;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535,
                    // before the driver is touched. For example, 70000 or -1 throws, while 65535
                    // is passed on.
                    m_Driver.DeviceTimeout = Convert.ToUInt16(value);
                }
            }
        }
        /// <summary>
        /// This property defines the amount of time the IDBlue™ device will search for RFID media before timing out and performing a recovery behavior<br />
        /// The timeout version will cause either the device or the Bluetooth connection to timeout.<br />
        /// The maximum value of this property is 65535, and the minimum value is 10
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public int RfidTimeout
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.RfidTimeout;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    // Same range rule: values outside 0 to 65535 raise OverflowException here.
                    m_Driver.RfidTimeout = Convert.ToUInt16(value);
                }
            }
        }

        /// <summary>
        /// This property defines the amount of time the IDBlue™ device will not see a new RFID media before it will close the Bluetooth connection to the application.<br />
        /// The maximum value of this property is 65535, and the minimum value is 10
        /// </summary>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown; notable other exceptions: <see cref="IDBlueTagNotDetectedException"/>, <see cref="IDBlueAccessErrorException"/></returns>
        public int BluetoothTimeout
        {
            get
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    return m_Driver.BluetoothTimeout;
                }
            }
            set
            {
                // lock access to this object instance
                lock (this)
                {
                    // check whether the IDBlue is connected
                    this.CheckForConnected();
                    // Same range rule: values outside 0 to 65535 raise OverflowException here.
                    m_Driver.BluetoothTimeout = Convert.ToUInt16(value);
                }
            }
        }

        /// <summary>
        /// This method saves the current IDBlue™ configuration as the default one on startup.
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown</returns>
        public ErrorCode SaveDefaults()
        {
            // holds return value
            ErrorCode retVal;
            // get synchronization lock
            lock (this)
            {
                //  check whether the IDBlue is connected
                this.CheckForConnected();
                // pass call to driver
                retVal = m_Driver.SaveDefaults();
            }
            // return response of command
            return retVal;
        }
        /// <summary>
        /// This method restores the IDBlue™ default configuration as the active configuration of the device.
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown</returns>
        public ErrorCode RestoreDefaults()
        {
            // holds return value
            ErrorCode retVal;
            // get synchronization lock
            lock (this)
            {
                //  check whether the IDBlue is connected
                this.CheckForConnected();
                // pass call to driver
                retVal = m_Driver.RestoreDefaults();
            }
            // return response of command
            return retVal;
        }

        private void m_Driver_OnDeviceActivated()
        {
            // Each relay checks for null so that a notification with no subscribers is simply
            // dropped. The subscriber runs on the thread that raised the driver or form event.
            if (m_onDeviceActivated != null) { m_onDeviceActivated(); }
        }

        private void m_Driver_OnDeviceDeactivated()
        {
            if (m_onDeviceDeactivated != null) { m_onDeviceDeactivated(); }
        }

        private void m_Driver_OnSearchComplete()
        {
            if (m_onSearchComplete != null) { m_onSearchComplete(); }
        }

        private void m_Driver_OnAsyncReadBlock()
        {
            if (this.m_onAsyncRead != null) { this.m_onAsyncRead(); }
        }
        private void m_Driver_OnAsyncWroteBlock()
        {
            if (this.m_onAsyncWrote != null) { this.m_onAsyncWrote(); }
        }
        private void m_Driver_OnAsyncButtonPress()
        {
            if (m_onButtonPressed != null) { m_onButtonPressed(); }
        }
        private void m_Driver_OnAsyncTagIdRead()
        {
            if (m_onAsyncTagID != null) { m_onAsyncTagID(); }
        }
        /// <summary>
        /// Button presses delivered by the InvokeForm are raised to OnAsyncButtonPress subscribers
        /// here.
        /// </summary>
        private void invokeFrm_OnAsyncButtonPress()
        {
            if (m_onButtonPressed != null) { m_onButtonPressed(); }
        }
        private void m_Driver_OnAsyncReadBlocks()
        {
            // This handler backs the OnAsyncReadBlocks event that BeginReadBlocks completes.
            if (m_onAsyncTagEvent != null) { m_onAsyncTagEvent(); }
        }
        /// <summary>
        /// The EventArgs from the driver are discarded; subscribers receive a parameterless
        /// notification.
        /// </summary>
        private void m_Driver_OnConnectFailed(object sender, EventArgs e)
        {
            if (m_onConnectFailed != null) { m_onConnectFailed(); }
        }

        #region Obsolete Methods

        /// <summary>
        /// This method returns the number of slots in the SRAM, each slot holds an RFID tag index, and timestamp information<br />
        /// This method is obsolete; it has been replaced by the GetTagCount method
        /// </summary>
        /// <param name="entryCount">Output parameter with the number of slots</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if read worked</returns>
        [Obsolete("This method has been superceded by the GetTagCount method; please use GetTagCount instead", false)]
        public ErrorCode GetEntryCount(out int entryCount)
        {
            // get synchronization lock
            lock (this)
            {
                // init output parameter with safe value
                entryCount = 0;
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetTagCount(out entryCount);
            }
        }

        /// <summary>
        /// This method returns a single tag and timestamp instance from IDBlue™ RAM<br />
        /// This method is obsolete; it has been replaced by the GetTag method
        /// </summary>
        /// <param name="entryIndex">Zero based index into the tags and timestamps in memory, <see cref="GetEntryCount"/></param>
        /// <param name="entry">This object holds the tag identification and timestamp for a given entry index</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if read worked</returns>
        [Obsolete("This method has been superceded by the GetTag method; please use GetTag instead", false)]
        public ErrorCode GetEntry(int entryIndex, out EntryPoint entry)
        {
            // syncronize access
            lock (this)
            {
                // initialize output parameter
                Tag tag = null;
                // entry is assigned before the connection check so the out parameter is definitely
                // set. ConvertTag then runs on whatever GetTag produced, even when retVal reports
                // a failure.
                entry = null;
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // fetch the captured tag
                ErrorCode retVal = m_Driver.GetTag(entryIndex, out tag);
                // convert to the entry point
                entry = EntryPoint.ConvertTag(tag);
                // return the response of the command
                return retVal;
            }		
        }

        /// <summary>
        /// This method returns all tag identifications an timestamps stored in IDBlue™ RAM in an array
        /// </summary>
        /// <param name="tagArray">This array of Tag objects holds the identification and timestamp of all tags that have been observed but not cleared by the application</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if read worked</returns>
        public ErrorCode GetTagList(out Tag[] tagArray)
        {
            // syncronize access
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // initialize returned array
                tagArray = null;
                // fetch the number of tags are in memory
                int numTags;
                // The tag list is built by asking for the count and then fetching each index from
                // 0 to count - 1. A count of zero yields an empty array with ErrorCode.Success.
                ErrorCode retVal = m_Driver.GetTagCount(out numTags);
                // check for nonzero error code
                if (retVal != ErrorCode.Success)
                {
                    // zero out output parameter
                    tagArray = null;
                    // On a failed count, the caller gets null and the driver's error code.
                    return retVal;
                }
                // create return value array of appropriate size
                tagArray = new Tag[numTags];
                // re-use temporary variable
                Tag tag;
                // loop to fill up from 0 to (numTags - 1)
                for (int i = 0; i < numTags; i++)
                {
                    // fetch the captured tag
                    retVal = m_Driver.GetTag(i, out tag);
                    // check for nonzero error code
                    if (retVal != ErrorCode.Success)
                    {
                        // zero out output parameter
                        tagArray = null;
                        // A failure on any single tag discards the tags already fetched. The
                        // caller gets null, not a partial array, together with that tag's error
                        // code.
                        return retVal;
                    }
                    // record the tag in the array
                    tagArray[i] = tag;
                }
                // return the response of the command
                return retVal;
            }
        }

        /// <summary>
        /// This method returns all tag identifications an timestamps stored in IDBlue™ RAM in an array<br />
        /// This method is obsolete; it has been replaced by the GetTagList method
        /// </summary>
        /// <param name="entryPointArray">This array holds the identification and timestamp of all tags that have been observed but not cleared by the application</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if read worked</returns>
        [Obsolete("This method has been superceded by the GetTagList method; please use GetTagList instead", false)]
        public ErrorCode GetAllEntries(out EntryPoint[] entryPointArray)
        {
            // syncronize access
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // initialize returned array
                entryPointArray = null;
                // fetch the number of entry slots
                int numEntries;
                // Same pattern as GetTagList: count first, then every index, all or nothing.
                ErrorCode retVal = m_Driver.GetTagCount(out numEntries);
                // check for nonzero error code
                if (retVal != ErrorCode.Success)
                {
                    // zero out output parameter
                    entryPointArray = null;
                    return retVal;
                }
                // create return value array of appropriate size
                entryPointArray = new EntryPoint[numEntries];
                // re-use temporary variable
                Tag tag;
                // loop to fill up from 0 to (numEntries - 1)
                for (int i = 0; i < numEntries; i++)
                {
                    // fetch the captured tag
                    retVal = m_Driver.GetTag(i, out tag);
                    // check for nonzero error code
                    if (retVal != ErrorCode.Success)
                    {
                        // zero out output parameter
                        entryPointArray = null;
                        // A failure on one index discards the whole array and returns that index's
                        // error code.
                        return retVal;
                    }
                    // Each Tag is converted to the legacy EntryPoint shape as it is fetched.
                    entryPointArray[i] = EntryPoint.ConvertTag(tag);
                }
                // return the response of the command
                return retVal;
            }
        }

        /// <summary>
        /// This method clears all tag identifications an timestamps stored in IDBlue™ RAM above<br />
        /// This method is obsolete; it has been replaced by the ClearTagList method
        /// </summary>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if read worked</returns>
        [Obsolete("This method has been superceded by the ClearTagList method; please use ClearTagList instead", false)]
        public ErrorCode ClearEntries()
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.ClearTagList();
            }
        }

        /// <summary>
        /// This method sets the IDBlue™ device's clock.<br />
        /// This method is obsolete; you can set the IDBlue's time by calling the Timestamp property
        /// </summary>
        /// <returns>An ErrorCode enum that indicates whether the command succeeded</returns>
        /// <returns>If the IDBlue™ is not connected, an IDBlueNotConnectedException exception will be thrown</returns>
        [Obsolete("This method is obsolete; please use the Timestamp property instead")]
        public ErrorCode SetTime(DateTime time)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SetTime(time);
            }
        }

        /// <summary>
        /// This method returns the IDBlue™ time and date.<br />
        /// This method is obsolete; you can read the IDBlue's time by calling the Timestamp property
        /// </summary>
        /// <param name="time">Output paramter, holds the valid date and time if the operation was successful and the IDBlue™ device timezone is accurately configured</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success if read worked</returns>
        [Obsolete("Please use the timestamp property to retrieve the device's current time")]
        public ErrorCode GetTime(out DateTime time)
        {
            // get synchronization lock
            lock (this)
            {
                // initialize safe value
                time = DateTime.MinValue;
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetTime(out time);
            }
        }
        /// <summary>
        /// This property retrieves and sets the BlueTooth 48 bit device address of the IDBlue™ device to communicate with<br />
        /// This property is obsolete; please use the Device property instead
        /// </summary>
        [Obsolete("This property is obsolete; please use the Device property instead", false)]
        public string DeviceAddressStr
        {
            get 
            {
                // get synchronization lock
                lock (this)
                {
                    // The conversion runs inside the lock here, unlike the Device getter.
                    return new Device(null, m_Driver.DeviceAddress).AddressStr; 
                }
            }
            set
            {
                // set synchronization lock
                lock (this)
                {
                    // convert to byte array format for storage
                    m_Driver.DeviceAddress = new Device(null, value).Address; 
                }
            }
        }

                /// <summary>
        /// This function initializes the Bluetooth protocol layer<br />
        /// This method is obsolute, the constructor takes care of all necessary initialization
        /// </summary>
        /// <returns>Returns true if initialization succeeded, false or throws exception if it failed</returns>
        [Obsolete("This function no longer needs to be called; the constructor takes care of all necessary initialization.", false)]
        public bool Init()
        {
            // return immediately if we're already initialized
            if (initialized)
            {
                // Repeated calls are harmless. Once the constructor has initialized the object,
                // Init returns true without creating a second driver.
                return true;
            }
            // do normal initialization
            this.Initialize();
            // indicate operation succeeded
            return true;
        }

        /// <summary>
        /// This method gets the Connected Operating Mode<br />
        /// This method is obsolete; you can now get/set this mode by calling the ConnectedMode property
        /// </summary>
        /// <param name="opMode">Output parameter filled with bitmap describing operating mode</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the ConnectedMode property instead", false)]
        public ErrorCode GetConnectedMode(out ConnectedOpMode opMode)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetOperatingMode(out opMode);
            }
        }
        /// <summary>
        /// This method sets the Disconnected Operating Mode<br />
        /// This method is obsolete; you can now get/set this mode by calling the DisconnectedMode property
        /// </summary>
        /// <param name="mode">Bitmap describing operating mode</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the DisconnectedMode property instead", false)]
        public ErrorCode SetDisconnectedOpMode(DisconnectedOpMode mode)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SetDisconnectedOpMode(mode);
            }
        }

        /// <summary>
        /// This method gets the Disconnected Mode Operating mode<br />
        /// This method is obsolete; you can now get/set this mode by calling the DisconnectedMode property
        /// </summary>
        /// <param name="mode">Output parameter filled with bitmap describing operating mode</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the DisconnectedMode property instead", false)]
        public ErrorCode GetDisconnectedOpMode(out DisconnectedOpMode mode)
        {
            //initialize mode with safe value
            mode = DisconnectedOpMode.TAG_STORE;
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetDisconnectedOpMode(out mode);
            }
        }
        /// <summary>
        /// This method sets a Boolean indicating whether the read buzzer operation is to be enabled<br />
        /// This method is obsolete; you can now get/set this property by using the BuzzerEnabled property
        /// </summary>
        /// <param name="enabled">Set to true to enable buzzer, false to disable buzzer</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the BuzzerEnabled property instead", false)]
        public ErrorCode SetBuzzer(bool enabled)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SetBuzzer(enabled);
            }
        }
        /// <summary>
        /// This method gets a Boolean indicating whether the read buzzer operation is enabled<br />
        /// This method is obsolete; you can now get/set this property by using the BuzzerEnabled property
        /// </summary>
        /// <param name="enabled">Output paramter, holds a boolean indicating whether the read buzzer operation is enabled</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the BuzzerEnabled property instead", false)]
        public ErrorCode GetBuzzer(out bool enabled)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetBuzzer(out enabled);
            }
        }

        /// <summary>
        /// This method sets the required RFID protocol to operate with<br />
        /// This method is obsolete; you can now get/set this mode by calling the RfidProtocol property
        /// </summary>
        /// <param name="protocol">The RFID Protocol to use</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the RfidProtocol property instead", false)]
        public ErrorCode SetProtocol(RFIDProtocol protocol)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SetProtocol(protocol);
            }
        }

        /// <summary>
        /// This method gets the RFID Protocol<br />
        /// This method is obsolete; you can now get/set this mode by calling the RfidProtocol property
        /// </summary>
        /// <param name="protocol">Output paramter, required RFID protocol</param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete; please use the RfidProtocol property instead", false)]
        public ErrorCode GetProtocol(out RFIDProtocol protocol)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetProtocol(out protocol);
            }
        }

        /// <summary>
        /// This method gets the Session(Default) configuration from the IDBlue™ device<br />
        /// This method is obsoleteT; please use the device properties to configure the IDBlue™
        /// </summary>
        /// <param name="conf">The configuration structure <see cref="Configuration"/></param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("Please use the individual IDBlue™ configuration properties", false)]
        public ErrorCode GetSessionConfig(out Configuration conf)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.GetSessionConfig(out conf);
            }
        }

        /// <summary>
        /// This method sets the Session(Default) configuration on the IDBlue™ device<br />
        /// This method is obsolete; please use the device properties to configure the IDBlue™
        /// </summary>
        /// <param name="conf">The configuration structure <see cref="Configuration"/></param>
        /// <returns>Error code if IDBlue™ device is not connected by bluetooth, else ErrorCode.Success</returns>
        [Obsolete("This method is obsolete, please use the device properties to configure the IDBlue™ device")]
        public ErrorCode SetSessionConfig(Configuration conf)
        {
            // get synchronization lock
            lock (this)
            {
                // make sure IDBlue™ is connected
                this.CheckForConnected();
                // perform command
                return m_Driver.SetSessionConfig(conf);
            }
        }

        #endregion

        /// <summary>
        /// This property returns the Bluetooth Stack information, if available.<br />
        /// This property will return null/empty if the Bluetooth subsystem is not available, or does not expose this information.
        /// </summary>
        /// <value>
        /// BlueTooth Stack information<br />
        /// The property will return an empty string if the system does not expose the Bluetooth stack information.
        /// </value>
        public string StackInformation
        {
            get
            {
                // This getter takes no lock and does not check the connection, so it can be read
                // while disconnected.
                return this.m_Driver.StackInformation;
            }
        }
    }
}
