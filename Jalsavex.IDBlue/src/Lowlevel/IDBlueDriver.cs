/*
 * Drives an RFID reader over a Bluetooth stack or a serial port and turns each reader command into
 * a blocking call that returns an ErrorCode. Every request builds a Command, pushes it onto the
 * SyncedCommandBuffer it shares with CommManager, and then polls WaitForResponse until a matching
 * reply, a NACK, an error or the timeout arrives. Connection events from the comm object pass
 * through TakeAction. On connect it flushes the link, reads the session configuration to set
 * responseTimeout and the protocol handler, and only then raises the activation event. Tag events
 * that come in unasked are queued in AsyncEventQueue; CheckForAsyncEvents polls that queue and
 * marshals each event onto the ThreadManager's invoker control. The constructor must run to
 * completion first, since it wires the platform objects, the threads and the handlers; device
 * operations are only meaningful once the reader is activated.
 */
using System;
using System.Threading;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Windows.Forms;

using Jalsavex.IDBlue.Common;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Properties;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.PC;

namespace Jalsavex.IDBlue.Lowlevel {
    /// <summary>
    /// Summary description for IDBlueDriver
    /// </summary>
    internal class IDBlueDriver : IAsyncEvents {

        /// <summary>
        /// Link state as tracked by the driver. Activate sets PENDING once the stack accepts a
        /// connection request, TakeAction sets CONNECTED or DISCONNECTED, and BTState reads and
        /// writes it under BluetoothStateSync.
        /// </summary>
        internal enum BluetoothState {
            CONNECTED,
            PENDING,
            DISCONNECTED
        }
        /// <summary>
        /// Messages that TakeAction dispatches; the comm and Bluetooth event handlers at the end of
        /// the class produce them.
        /// </summary>
        internal enum MyMessage {
            DeviceConnected,
            DeviceDisconnected,
            InquiryComplete,
            ConnectFailed
        }

        #region private events

        /// <summary>
        /// Backing delegates for the internal events below; TakeAction and the Raise methods check
        /// each for null before invoking it.
        /// </summary>
        private DeviceActivated            deviceActivated;
        private DeviceDeactivated          deviceDeactivated;
        private SearchComplete             searchComplete;
        private EventHandler               connectFailed;
        /// <summary>
        /// The five tag-event delegates are invoked by the RaiseAsync methods, which
        /// CheckQueueInvoke runs on the invoker control's thread.
        /// </summary>
        private AsyncDriverTagEvent        asyncReadBlock;
        private AsyncDriverTagEvent        asyncWroteBlock;
        private AsyncDriverTagEvent        asyncTagIdRead;
        private AsyncDriverTagEvent        asyncButtonPress;
        private AsyncDriverTagEvent        asyncReadBlocks;

        /// <summary>
        /// MethodImplOptions.Synchronized on an instance accessor locks on this, so adding and
        /// removing handlers is serialized with the _closing and ReaderActivated accessors, which
        /// also lock this.
        /// </summary>
        internal event DeviceActivated OnDeviceActivated {

            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                deviceActivated += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                deviceActivated -= value;
            }
        }

        internal event DeviceDeactivated OnDeviceDeactivated {

            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                deviceDeactivated += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                deviceDeactivated -= value;
            }
        }

        internal event SearchComplete OnSearchComplete {

            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                searchComplete += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                searchComplete -= value;
            }
        }

        /// <summary>
        /// Raised from TakeAction, RaiseConnectFailed and f_OnConnectFailed; the last two forward
        /// the sender or pass this with empty EventArgs.
        /// </summary>
        internal event EventHandler OnConnectFailed {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                connectFailed += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                connectFailed -= value;
            }
        }

        /// <summary>
        /// Each async tag event carries no arguments; handlers fetch the data afterwards through
        /// AsyncBuffer or EventQueue.
        /// </summary>
        internal event AsyncDriverTagEvent OnAsyncReadBlock {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                asyncReadBlock += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                asyncReadBlock -= value;
            }
        }

        internal event AsyncDriverTagEvent OnAsyncWroteBlock {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                asyncWroteBlock += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                asyncWroteBlock -= value;
            }
        }

        internal event AsyncDriverTagEvent OnAsyncTagIdRead {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                asyncTagIdRead += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                asyncTagIdRead -= value;
            }
        }

        internal event AsyncDriverTagEvent OnAsyncButtonPress {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                asyncButtonPress += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                asyncButtonPress -= value;
            }
        }

        internal event AsyncDriverTagEvent OnAsyncReadBlocks {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                asyncReadBlocks += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                asyncReadBlocks -= value;
            }
        }

        #endregion

        #region private constants
        private const int StabilizationDelay = 50;
        #endregion

        #region private delegates
        /// <summary>
        /// Created in InitPlatformObjects; its PowerResumed event calls Deactivate, and Dispose
        /// stops it before the threads.
        /// </summary>
        private PowerMonitor        m_PowerMonitor;
        #endregion

        #region private members
        /// <summary>
        /// Guarded by BluetoothStateSync, a separate lock from this, so state reads don't contend
        /// with the _closing and ReaderActivated locks.
        /// </summary>
        private BluetoothState            btState                  = BluetoothState.DISCONNECTED;
        private object                    BluetoothStateSync       = new object();
        /// <summary>
        /// Null under the serial connection method; Activate, Deactivate, AutoConnect, Bond and
        /// StackInformation branch on that null to choose the serial path.
        /// </summary>
        private IBluetooth                _bluetooth               = null;
        /// <summary>
        /// Set for all three connection methods; for the Bluetooth methods it is the same object as
        /// _bluetooth, seen through its comm interface.
        /// </summary>
        private IComm                     _comm                    = null;
        /// <summary>
        /// Transport layer that shares sCommandBuf and eventQueue with this driver and carries
        /// commands to the device and replies back.
        /// </summary>
        internal CommManager              CManager;
        private ThreadManager             tm;
        /// <summary>
        /// Current tag-protocol handler, one of the ProtocolList entries; SetProtocolHandler
        /// replaces it and ScanTagId reports its Protocol.
        /// </summary>
        internal IRfidProtocol            protocol;
        /// <summary>
        /// Order matters: entry 0 is the default the constructor selects, and SetProtocolHandler
        /// takes the first entry whose Protocol matches.
        /// </summary>
        private readonly IRfidProtocol[]  ProtocolList = {
                                                             new ISO15693(), 
                                                             new TagIT(),
                                                             new Inside()
                                                         };
        
        private IDBlueConnectionMethod    m_ConnectionMethod;
        private bool                      m_ReaderActivated        = false;
        /// <summary>
        /// Outgoing commands and incoming replies shared with CManager; every request pushes here
        /// and then drains replies with PopReply.
        /// </summary>
        private SyncedCommandBuffer       sCommandBuf;
        /// <summary>
        /// Receives unsolicited tag events from CManager; CheckForAsyncEvents polls it and
        /// AsyncBuffer exposes its data.
        /// </summary>
        private AsyncEventQueue           eventQueue;
        /// <summary>
        /// Holds a private copy made by the DeviceAddress setter; Activate and AutoConnect hand it
        /// to the stack before connecting.
        /// </summary>
        private byte[]                    devAddr;
        /// <summary>
        /// PIN that Activate and AutoConnect pass to the stack as CurrentPinCode.
        /// </summary>
        internal string                   pinCode                  = "0000";
                            /// <summary>
                            /// Read and written only through _closing under lock(this); while true,
                            /// TakeAction ignores messages and WaitForResponse fails at once.
                            /// </summary>
                            private bool __closing                     = false;
        /// <summary>
        /// When true, AsyncBuffer throws and callers must take events from the queue instead.
        /// </summary>
        private bool                      continuousModeEnabled    = false;
        private Logging log                      = Logging.Instance;
        private CommandManager            ch;
        /// <summary>
        /// Milliseconds allowed for tag operations and property get/set. A successful
        /// session-config read sets it to (OpTimeout + 1) * 1000, so an OpTimeout of 2 gives 3000.
        /// </summary>
        private int                       responseTimeout          = 3 * 1000;
        /// <summary>
        /// Milliseconds allowed for reader configuration commands; the shown code never recomputes
        /// it from the device.
        /// </summary>
        private int                       operationTimeout         = 3 * 1000;
        /// <summary>
        /// Makes Dispose(bool) do its cleanup once, whether it is reached from Dispose or from the
        /// finalizer.
        /// </summary>
        private bool                      disposed                 = false;
        #endregion

        #region W.F.

        /// <summary>
        /// Wraps __closing in lock(this) so a flag set on one thread is seen on the event and
        /// polling threads.
        /// </summary>
        private bool _closing {
            get {
                bool v;

                lock (this) {
                    v = __closing;
                }

                return v;
            }
            set {
                lock (this) {
                    __closing = value;
                }
            }
        }
        
        internal IDBlueConnectionMethod ConnectionMethod {
            get {
                return m_ConnectionMethod;
            }
            set {
                m_ConnectionMethod = value;
            }
        }

        /// <summary>
        /// Meaningful only under the serial method; under the others the getter returns -1 and the
        /// setter does nothing.
        /// </summary>
        internal int CommPort {
            get {
                if (ConnectionMethod == IDBlueConnectionMethod.Serial) {
                    return CManager.CommPort;
                } else {
                    return -1;
                }
            }
            set {
                if (ConnectionMethod == IDBlueConnectionMethod.Serial) {
                    CManager.CommPort = value;
                }
            }
        }

        /// <summary>
        /// The public accessor locks this, but TakeAction, Activate, Deactivate and the iBT
        /// handlers write m_ReaderActivated directly. SetTime, GetTime and the other tag-store and
        /// power methods throw IDBlueNotConnectedException while it is false.
        /// </summary>
        public bool ReaderActivated {
            get {
                bool v;

                lock (this) {
                    v = m_ReaderActivated;
                }

                return v;
            }
            set {
                lock (this) {
                    m_ReaderActivated = value;
                }
            }
        }

        /// <summary>
        /// Passes through the media id held by the command buffer, as CManager's reply handling
        /// leaves it.
        /// </summary>
        public string mediaId {
            get {
                return sCommandBuf.mediaId;
            }
        }

        /// <summary>
        /// Throws ArgumentException while continuousModeEnabled is true; otherwise returns the data
        /// buffer of the event queue's latest async data.
        /// </summary>
        internal DataBuffer AsyncBuffer {
            get {
                if (continuousModeEnabled){
                    throw new ArgumentException("Driver configured for continuous mode operation; please use the PopEventInfo() method for information about events");
                }
                return eventQueue.AsyncData.AsyncData;
            }
        }

        internal AsyncEventQueue EventQueue {
            get { return eventQueue; }
        }

        /// <summary>
        /// Copies the state under BluetoothStateSync so a read never overlaps a write from
        /// TakeAction or Activate.
        /// </summary>
        internal BluetoothState BTState {
            get {
                BluetoothState t;

                lock (BluetoothStateSync) {
                    t = btState;
                }

                return t;
            }
            set {
                lock (BluetoothStateSync) {
                    btState = value;
                }
            }
        }

        /// <summary>
        /// The setter rejects null, copies an array of exactly the stack's address length so later
        /// changes by the caller don't leak in, and ignores any other length, keeping the previous
        /// address.
        /// </summary>
        internal byte[] DeviceAddress {
            get { return devAddr; }

            set {
                if (value == null) {
                    throw new ArgumentException("DeviceAddress can not be null.");
                }
                
                if (value.Length == Baracoda.BT_ADDR_LEN) {
                    devAddr = new byte[Baracoda.BT_ADDR_LEN];
                    Array.Copy(value, 0, devAddr, 0, Baracoda.BT_ADDR_LEN);
                }
            }
        }

        internal IComm Comm {
            get {
                return _comm;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The order is required. CManager must exist before InitPlatformObjects, because the
        /// ThreadManager built there takes it. Handlers are attached only once the platform objects
        /// exist, and tm.StartProcessing runs last, after CManager has its ThreadMan and
        /// commInterface.
        /// </summary>
        public IDBlueDriver(IDBlueConnectionMethod connectionMethod) {
            // default protocol settings
            responseTimeout  = 3 * 1000;
            operationTimeout = 3 * 1000;

            log = Logging.Instance;
            // Builds the command packets that GenerateCommand returns for TAG_ID, READ_BLOCK, the
            // property commands and the others.
            ch = new Jalsavex.IDBlue.Common.Commands.CommandManager();
            
            ConnectionMethod = connectionMethod;            
            this.sCommandBuf = new SyncedCommandBuffer();
            this.eventQueue  = new AsyncEventQueue();
            // A new driver starts disconnected; Activate or a comm connect event moves it on.
            this.BTState     = BluetoothState.DISCONNECTED;
            
            // Create a command manager
            this.CManager   = new CommManager(sCommandBuf, eventQueue, connectionMethod, this);

            // Sets _bluetooth, _comm, m_PowerMonitor and tm for the chosen connection method.
            InitPlatformObjects();

            // Search-complete and connect-failed only exist on a Bluetooth stack, so they are
            // skipped under serial.
            if (_bluetooth != null) {
                _bluetooth.OnSearchCompleted += new EventHandler(_bluetooth_OnSearchCompleted);
                _bluetooth.OnConnectFailed   += new EventHandler(_bluetooth_OnConnectFailed);
            }
            // Connect and disconnect come from the comm object for every method and reach
            // TakeAction through the _bluetooth_ handlers.
            if (_comm != null) {
                _comm.OnConnected      += new EventHandler(_bluetooth_OnConnected);
                _comm.OnDisconnected   += new EventHandler(_bluetooth_OnDisconnected);
            }

            // Under serial, CManager keeps the port as a SerialIO, which Activate and Deactivate
            // use to open and close it.
            if (_bluetooth == null) {
                log.debug("Setting CManager serial driver");
                CManager.Serial = _comm as SerialIO;
            }

            // Set the driver reference in all the protocol handlers
            foreach (IRfidProtocol p in ProtocolList) {
                p.Driver = this;
            }

            // Set the default protocol handler to ISO15693

            protocol = ProtocolList[0];
            // tm was created inside InitPlatformObjects, so it is only available to CManager from
            // here on.
            CManager.ThreadMan = tm;
            CManager.commInterface = _comm;
            // Starts the worker threads last, once every shared object they touch is in place.
            tm.StartProcessing();
        }

        /// <summary>
        /// Picks the stack or port object for ConnectionMethod, then sets up power monitoring and
        /// the ThreadManager for all methods. An unrecognized method leaves both _bluetooth and
        /// _comm null.
        /// </summary>
        private void InitPlatformObjects() {
            if (ConnectionMethod == IDBlueConnectionMethod.Baracoda) {
                // Checks for the stack's support libraries before the stack object is constructed
                // and initialized.
                PathUtility.CheckForSupportLibraries(ConnectionMethod);

                Baracoda _baracoda = new Baracoda();
                _baracoda.Init();
                _bluetooth = _baracoda;
                _comm = _baracoda;
            } else if (ConnectionMethod == IDBlueConnectionMethod.Franson) {
                PathUtility.CheckForSupportLibraries(ConnectionMethod);

                // This stack takes the shared InvokeForm instance in its constructor.
                FransonBluetooth _franson = new FransonBluetooth(InvokeForm.GetInstance());
                _franson.Init();
                _bluetooth = _franson;
                _comm = _franson;
            } else if (ConnectionMethod == IDBlueConnectionMethod.Serial) {
                _comm = new SerialIO();
            }

            // Monitoring runs for every connection method; on resume the driver deactivates so the
            // link is rebuilt from a known state.
            m_PowerMonitor = new PowerMonitor();
            m_PowerMonitor.PowerResumed += m_PowerMonitor_PowerResumed;
            m_PowerMonitor.StartPowerMonitor();

            // The same InvokeForm instance is passed in two parameter slots; CheckQueueInvoke and
            // _bluetooth_OnConnectFailed later get a Control from tm.Invoker and call Invoke on
            // it.
            InvokeForm form = InvokeForm.GetInstance();
            tm = new ThreadManager(form, this, CManager, form);

            // A connect failure reported by the form raises connectFailed directly, without going
            // through TakeAction.
            form.OnConnectFailed += f_OnConnectFailed;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~IDBlueDriver() {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose (false);
        }

        /// <summary>
        /// tm is null if the constructor stopped before InitPlatformObjects assigned it, so the
        /// check lets Dispose run anyway.
        /// </summary>
        internal void StopThreads() {
            if (tm != null) {
                tm.StopProcessing();
            }
        }

        /// <summary>
        /// Handles connection messages on the thread that raised the comm event. During shutdown it
        /// drops every message, so no event reaches the application after closing starts.
        /// </summary>
        internal void TakeAction(MyMessage msg) {
            if (_closing) {
                log.debug("Library shutting down.. ignoring messages");
                return;
            }

            switch (msg) {
                case MyMessage.DeviceConnected:
                    log.debug("TakeAction:: CONNECTED");

                    // Used only to log how long the post-connect handshake takes.
                    DateTime conStart = System.DateTime.Now;
                    
                    // State is set before any command goes out so ReaderActivated checks pass
                    // during the handshake below.
                    BTState = BluetoothState.CONNECTED;
                    m_ReaderActivated = true;
                    
                    // Discards bytes left over from before the connection so the first reply read
                    // belongs to the first command.
                    CManager.commInterface.Flush();

                    // For this connection method a break sequence is sent and the link flushed
                    // again before any real command.
                    if (ConnectionMethod == IDBlueConnectionMethod.Baracoda) {
                        SendBreak();
                        CManager.commInterface.Flush();
                    }

                    bool confSucceeded = false;
                    Configuration conf = null;
                    ErrorCode ec = ErrorCode.CommandFailed;

                    // Up to five tries with a 200 ms timeout each, stopping at the first success;
                    // with no reply the handshake gives up after roughly one second plus polling
                    // slack. ec keeps the last attempt's result.
                    for (int i = 0, j = 5; !confSucceeded && i < j; i++) {
                        ec = GetSessionConfig(out conf, 200);
                        TimeSpan querySpan = System.DateTime.Now.Subtract(conStart);
                        log.debug("Elapsed in conn check = " + querySpan.TotalMilliseconds);

                        if (ec == ErrorCode.Success) {
                            log.debug("Session config sucessful after " + querySpan.TotalMilliseconds + " milliseconds");
                            confSucceeded = true;
                        }
                    }

                    // GetSessionConfig already set the same timeout and handler on success; here
                    // boot-load is also marked stopped. An OpTimeout of 5 gives 6000 ms.
                    if (ec == ErrorCode.Success) {
                        this.responseTimeout = (conf.OpTimeout + 1) * 1000;
                        this.SetProtocolHandler(conf.Protocol);
                        this.BootLoad = Definitions.BootLoadMode.Stopped;
                    } else {
                        // default to the least-likely-to-fail setting: if there's some
                        // protocol failure, we want the driver to be functional
                        // so that the app can reconfigure the protocol to a more
                        // appropriate setting
                        this.SetProtocolHandler(RFIDProtocol.ISO15693);
                        // Fixed fallback used when the device never answered the session-config
                        // query.
                        this.responseTimeout = 4 * 1000;
                    }
                                        
                    TimeSpan diff = System.DateTime.Now.Subtract(conStart);
                    log.debug("Connection period post-connect = " + diff.TotalMilliseconds + " ms");

                    // Raised only after the handshake, so handlers can issue commands against a
                    // configured driver.
                    if (deviceActivated != null) deviceActivated();
                    break;

                // Clears both flags before notifying, so handlers see a disconnected driver.
                case MyMessage.DeviceDisconnected:
                    BTState           = BluetoothState.DISCONNECTED;
                    m_ReaderActivated = false;

                    if (deviceDeactivated != null) deviceDeactivated();
                    break;

                case MyMessage.InquiryComplete:
                    if (searchComplete != null) searchComplete();
                    break;

                // Resets the state set by Activate and notifies with this driver as sender.
                case MyMessage.ConnectFailed:
                    BTState = BluetoothState.DISCONNECTED;
                    m_ReaderActivated = false;

                    if (connectFailed != null) connectFailed(this, new EventArgs());
                    break;

                default:
                    log.error("IDBlueDriver::TakeAction: invalid type");
                    break;
            }
        }

#region user-level application functionality

        /// <summary>
        /// Takes a scan of the ID of the tag beneath the head
        /// </summary>
        /// <param name="selMediaObject">Receives the ID and protocol of the tag that was scanned</param>
        /// <returns>Success if a tag is found, MediaNotFound otherwise</returns>
        public ErrorCode ScanTagId(out SelectMediaObject selMediaObject) {
            // Pushes a TAG_ID command and waits responseTimeout for the reply; the tag ID comes
            // back as a ByteArrayResponse.
            log.debug("IDBlueDriver::SelectMedia() enter");
            selMediaObject = new SelectMediaObject();

            ErrorCode ret = ErrorCode.Success;

            Command cmd = ch.GenerateCommand(Definitions.CMD.TAG_ID);

            sCommandBuf.PushCmd(cmd);
            Jalsavex.IDBlue.Common.Commands.Responses.Response response 
                = WaitForResponse(Definitions.CMD.TAG_ID, this.responseTimeout);

            if (response.Status == CommandStatus.Ok) {
                ByteArrayResponse resp = response as ByteArrayResponse;

                // The tag ID of the media that was scanned
                selMediaObject.MediaID = resp.data;

                // The protocol is the driver's current handler, not a value read from the reply.
                selMediaObject.Protocol = protocol.Protocol;
                log.debug("IDBlueDriver::SelectMedia() response len = " + resp.data.Length + ", Select Len = " + selMediaObject.MediaID.Length);

                // Success, a tag was found
                ret = ErrorCode.Success;
            } else {
                // Any non-Ok status, including a timeout or an error reply, is reported as
                // MediaNotFound rather than a communication error.
                ret = ErrorCode.MediaNotFound;
            }

            log.debug("IDBlueDriver::SelectMedia() exit, ret = " + ret);
            return ret;
        }

        public ErrorCode SelectMedia(out SelectMediaObject selMediaObject) {
            // Same as ScanTagId.
            return ScanTagId(out selMediaObject);
        }

        /// <summary>
        /// Requests a start of a series of tag operations
        /// </summary>
        public ErrorCode IndicateReactiveStart() {
            // Bracket around a series of tag operations; paired with IndicateReactiveStop and
            // timed with operationTimeout.
            log.debug("IDBlueDriver::ReactiveStart begin");
            
            Command cmd = new Command();

            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.REQ_START);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.REQ_START, this.operationTimeout);
            log.debug("IDBlueDriver::ReactiveStart end");
            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            } else {
                return ErrorCode.CommandFailed;
            }
        }

        /// <summary>
        /// Indicates to the device the end of a series of tag operations
        /// </summary>
        public ErrorCode IndicateReactiveStop(bool isError) {
            // The stop packet carries the isError flag, and the reply it waits for is REQ_DONE.
            Command cmd = new Command();
            
            cmd.Data = PacketGenerator.IndicateReactiveStop(isError);

            // Push the command
            sCommandBuf.PushCmd(cmd);
            Response resp = WaitForResponse(Definitions.CMD.REQ_DONE, this.operationTimeout);
            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            } else {
                return ErrorCode.CommandFailed;
            }            
        }

        /// <summary>
        /// Reads a single block of data from a tag
        /// </summary>
        /// <param name="outTagId">The tagID returned from the device</param>
        /// <param name="inTagId">The tag ID to be read from</param>
        /// <param name="index">The index of the block to read</param>
        /// <param name="data">The returned value</param>
        public ErrorCode ReadBlock(out byte[] outTagId, byte[] inTagId, int index, out Block data) {
            // Both outputs stay null unless the reply is Ok; any failure maps to ReadFailed.
            data = null;
            outTagId = null;

            Command cmd = ch.GenerateCommand(Definitions.CMD.READ_BLOCK, inTagId, index);
            sCommandBuf.PushCmd(cmd);
            Response response = WaitForResponse(Definitions.CMD.READ_BLOCK, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                // An Ok READ_BLOCK reply is a ReadBlockResponse carrying both the block and the
                // tag ID the device answered for.
                ReadBlockResponse resp = response as ReadBlockResponse;
                data = resp.data;
                outTagId = resp.tagId;
                ret = ErrorCode.Success;
            } else {
                outTagId = null;
                data = null;
                ret = ErrorCode.ReadFailed;
            }
            return ret;
        }

        /// <summary>
        /// Read many blocks at once
        /// </summary>
        /// <param name="outTagId">The tag ID returned from the device</param>
        /// <param name="inTagId">The tag ID</param>
        /// <param name="blockIndex">The first block id</param>
        /// <param name="blockCount">The number of blocks to read</param>
        /// <param name="blockList">The returned array of Block objects</param>
        public ErrorCode ReadBlocks(out byte[] outTagId, byte[] inTagId, int blockIndex, int blockCount, out ArrayList blockList) {
            // blockList is the ArrayList of blocks from the ReadBlocksResponse; on any failure it
            // stays null and ReadFailed is returned.
            blockList = null;
            outTagId = null;

            Command cmd = ch.GenerateCommand(Definitions.CMD.READ_BLOCKS, inTagId, blockIndex, blockCount);
            sCommandBuf.PushCmd(cmd);
            Response response = WaitForResponse(Definitions.CMD.READ_BLOCKS, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ReadBlocksResponse resp = response as ReadBlocksResponse;

                outTagId = resp.tagId;
                blockList = resp.dataList;

                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.ReadFailed;
            }

            return ret;
        }

        /// <summary>
        /// Write a single block to a tag.
        /// </summary>
        /// <param name="outTagId">The tag ID that is returned</param>
        /// <param name="inTagId">The tag ID that is to be written too</param>
        /// <param name="index">The index of the block to write</param>
        /// <param name="data">The Block to write (maximum 4 bytes).</param>
        public ErrorCode WriteBlock(out byte[] outTagId, byte[] inTagId, int index, Block data) {
            // outTagId is the tag ID the device reports back, taken from the ByteArrayResponse on
            // success.
            outTagId = null;

            Command cmd          = new Command();
            cmd.Data        = PacketGenerator.WriteBlock(inTagId, index, data);
            sCommandBuf.PushCmd(cmd);

            Response response    = WaitForResponse(Definitions.CMD.WRITE_BLOCK, this.responseTimeout);

            ErrorCode ret;
            
            if (response.Status == CommandStatus.Ok) {
                ByteArrayResponse resp = (ByteArrayResponse)response;
                outTagId = resp.data;
                ret = ErrorCode.Success;
            } else {
                outTagId = null;
                ret = ErrorCode.WriteFailed;
            }

            return ret;
        }

        /// <summary>
        /// Writes many blocks of data at once to a tag.
        /// </summary>
        /// <param name="outTagId">The tag ID that was written to</param>
        /// <param name="inTagId">The tag ID to write to</param>
        /// <param name="blockIndex">The block index to begin writing</param>
        /// <param name="blockList">The list of blocks to write to</param>
        public ErrorCode WriteBlocks(out byte[] outTagId, byte[] inTagId, int blockIndex, ArrayList blockList) {
            outTagId = null;

            Command cmd = new Command();
            cmd.Data = PacketGenerator.WriteBlocks(inTagId, blockIndex, blockList);
            
            sCommandBuf.PushCmd(cmd);

            // Waits four times responseTimeout, so 3000 ms allows 12000 ms for the multi-block
            // write.
            Response response = WaitForResponse(Definitions.CMD.WRITE_BLOCKS, this.responseTimeout * 4);

            ErrorCode ret = ErrorCode.Success;
            
            if (response.Status == CommandStatus.Ok) {
                ByteArrayResponse resp = (ByteArrayResponse)response;
                outTagId = resp.data;
                ret = ErrorCode.Success;
            } else {
                outTagId = null;
                ret = ErrorCode.WriteFailed;
            }

            return ret;
        }
#endregion

#region helper methods
        /// <summary>
        /// Polls the shared buffer every 10 ms. It returns the first reply with Timeout or Error
        /// status, or the first reply whose command is commandIdent or NACK, and drops any other
        /// reply it pops. When nothing matching arrives in time it returns a new Response with
        /// Timeout status, so the result is never null.
        /// </summary>
        private Response WaitForResponse(Definitions.CMD commandIdent, int timeOut) {
            DateTime dt0     = DateTime.Now;
            int      sleep   = 10;
            Response response = null;
            bool     search  = true;

            // While the driver is shutting down, no reply is waited for and the caller gets a
            // Failed response.
            if (_closing) {
                log.debug("Closing, failing command");
                response = new Response();
                response.Status = CommandStatus.Failed;
                return response;
            }

            while (search) {
                // Popped replies for other commands are dropped, so a late reply to an earlier
                // timed-out command can't be taken as this command's answer.
                if ((response = sCommandBuf.PopReply()) != null) {
                    if (response.Status == CommandStatus.Timeout || response.Status == CommandStatus.Error) {
                        search = false;
                    } else if (response.Command == commandIdent || response.Command == Definitions.CMD.NACK) {
                        search = false;
                    }
                } else {
                    Thread.Sleep(sleep);

                    DateTime dt1     = DateTime.Now;
                    TimeSpan elapsedTimeSpan   = dt1.Subtract(dt0);
                    // The whole elapsed span counts, so a timeout of a minute or more (a multi-block
                    // write with a long OpTimeout) ends too. With timeOut 3000 and 10 ms sleeps, the
                    // loop gives up after about 300 empty polls.
                    int      elapsedMs = Convert.ToInt32(elapsedTimeSpan.TotalMilliseconds);

                    if (elapsedMs > timeOut) {
                        log.debug("IDBlueDriver::WaitForResponse() TIMEOUT");
                        response = new Response();
                        response.Status = CommandStatus.Timeout;
                        break;
                    }
                }
            }

            // A synthesized or failed reply may have no Buffer, hence the null check before
            // logging.
            if (response != null && response.Buffer != null) log.debug("IDBlueDriver::WaitForResponse data len = "+response.Buffer.Length);
            return response;
        }
#endregion

#region boot loader functions
        /// <summary>
        /// Only flags CManager; the transport decides what boot-loader mode changes.
        /// </summary>
        public void EnterBootloaderMode() {
            CManager.BootLoadMode = true;
        }

        public void LeaveBootloaderMode() {
            CManager.BootLoadMode = false;
        }

        /// <summary>
        /// Write-only; TakeAction and iBT_OnConnected set it to Stopped after a successful
        /// configuration read.
        /// </summary>
        public Definitions.BootLoadMode BootLoad {
            set {    
                CManager.BootLoad = value;
            }
        }
#endregion
#region getter and setter methods

        /// <summary>
        /// Get information about a tag
        /// </summary>
        /// <param name="tagId">The tag ID</param>
        /// <param name="tagInfo">Output TagInformation object</param>
        public ErrorCode GetTagInfo(byte[] tagId, out TagInformation tagInfo) {
            // Sends the tag ID in a GET_TAG_INFO packet; on Ok the reply is a
            // TagInformationResponse, and any failure gives a null tagInfo and CommandFailed.
            log.debug("IDBlueDriver::GetTagInfo begin");
            
            tagInfo = null;

            Command cmd = new Command();
            cmd.Data = PacketGenerator.GetTagInfo(tagId);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.GET_TAG_INFO, this.responseTimeout);

            log.debug("IDBlueDriver::GetTagInfo end");

            if (response.Status == CommandStatus.Ok) {
                TagInformationResponse tagInformationResponse = (TagInformationResponse)response;
                tagInfo = tagInformationResponse.tInfo;
                return ErrorCode.Success;
            } else {
                tagInfo = null;
                return ErrorCode.CommandFailed;
            }
        }

        /// <summary>
        /// mode is REACTIVE unless an Ok GET_MODE reply supplies another value.
        /// </summary>
        public ErrorCode GetOperatingMode(out ConnectedOpMode mode) {
            log.debug("IDBlueDriver::GetOperatingMode begin");
            
            mode = ConnectedOpMode.REACTIVE;

            mode = ConnectedOpMode.REACTIVE;
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_MODE);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.GET_MODE, this.operationTimeout);

            log.debug("IDBlueDriver::GetOperatingMode end");

            if (response.Status == CommandStatus.Ok) {
                ConnectedOpModeResponse resp = (ConnectedOpModeResponse)response;
                mode = resp.opMode;
                return ErrorCode.Success;
            } else {
                return ErrorCode.CommandFailed;
            }
        }

        /// <summary>
        /// Pushes a raw fixed byte sequence without waiting for a reply; TakeAction sends it and
        /// flushes any answer.
        /// </summary>
        internal void SendBreak() {
            Command cmd = new Command();
            cmd.Data = new byte[] { 0x01, 0x02, 0x01 };
            sCommandBuf.PushCmd(cmd);
        }

        /// <summary>
        /// Reads the device's default configuration with GET_DEFAULT_CONFIG, not the session one,
        /// and returns CommandFailed on every non-Ok status, timeout included.
        /// </summary>
        internal ErrorCode GetConfiguration(out Configuration conf) {
            log.debug("IDBlueDriver::GetConfiguration begin");

            conf = null;

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_DEFAULT_CONFIG);
            
            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.GET_DEFAULT_CONFIG, this.operationTimeout);

            log.debug("IDBlueDriver::GetConfiguration end");

            if (response.Status == CommandStatus.Ok) {
                ConfigurationResponse resp = (ConfigurationResponse)response;
                conf = resp.conf;
                return ErrorCode.Success;
            } else if (response.Status == CommandStatus.Timeout) {
                return ErrorCode.CommandFailed;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Rejects null before anything is pushed, then writes the default configuration and waits
        /// operationTimeout.
        /// </summary>
        public ErrorCode SetConfiguration(Configuration conf) {
            log.debug("IDBlueDriver::SetConfiguration begin");

            if (conf == null) {
                throw new ArgumentException("Parameters can not be null");
            }

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetConfig(Definitions.CMD.SET_DEFAULT_CONFIG, conf);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.SET_DEFAULT_CONFIG, this.operationTimeout);

            log.debug("IDBlueDriver::SetConfiguration end");

            if (response.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// stat is never null: it is a fresh IDBlueStatus on failure and the reply's status on
        /// success.
        /// </summary>
        public ErrorCode GetStatus(out IDBlueStatus stat) {
            stat = new IDBlueStatus();

            log.debug("IDBlueDriver::GetStatus begin");

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_STATUS);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.GET_STATUS, this.operationTimeout);

            log.debug("IDBlueDriver::GetStatus end");

            if (response.Status == CommandStatus.Ok) {
                StatusResponse resp = (StatusResponse)response;
                stat = resp.idStatus;
                return ErrorCode.Success;
            }
            stat = new IDBlueStatus();
            return ErrorCode.CommandFailed;
        }

        public ErrorCode SetSniff(int min, int max) {
            log.debug("IDBlueDriver::SetSniff begin");

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetSniff(min, max);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_BT_SNIFF, this.operationTimeout);

            log.debug("IDBlueDriver::SetSniff end");

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// The outputs start at -1 but are overwritten with 0 on failure, so a caller sees 0 and 0
        /// with CommandFailed.
        /// </summary>
        public ErrorCode GetSniff(out int min, out int max) {
            log.debug("IDBlueDriver::GetSniff begin");
            min = -1;
            max = -1;
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_BT_SNIFF);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_BT_SNIFF, this.operationTimeout);

            log.debug("IDBlueDriver::GetSniff end");

            if (resp.Status == CommandStatus.Ok) {
                SniffResponse sr = (SniffResponse)resp;
                min = sr.min;
                max = sr.max;
                return ErrorCode.Success;
            }
            min = 0;
            max = 0;
            return ErrorCode.CommandFailed;
        }

        public ErrorCode SetPageScan(int pageScanInterval, int pageScanWindow) {
            log.debug("IDBlueDriver::SetPageScan begin");

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetPageScan(pageScanInterval, pageScanWindow);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_BT_PAGE_SCAN, this.operationTimeout);

            log.debug("IDBlueDriver::SetPageScan end");

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// On failure both outputs keep their initial -1.
        /// </summary>
        public ErrorCode GetPageScan(out int pageScanInterval, out int pageScanWindow) {
            pageScanInterval = -1;
            pageScanWindow = -1;
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_BT_PAGE_SCAN);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_BT_PAGE_SCAN, this.operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                PageScanResponse psr = (PageScanResponse)resp;
                pageScanInterval = psr.interval;
                pageScanWindow = psr.window;
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        public ErrorCode SetInquiryScan(int inquiryScanInterval, int inquiryScanWindow) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetInquiryScan(inquiryScanInterval, inquiryScanWindow);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_BT_INQUIRY_SCAN, this.operationTimeout);
            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// On failure both outputs keep their initial -1.
        /// </summary>
        public ErrorCode GetInquiryScan(out int inquiryScanInterval, out int inquiryScanWindow) {
            inquiryScanInterval = -1;
            inquiryScanWindow = -1;
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_BT_INQUIRY_SCAN);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_BT_INQUIRY_SCAN, this.operationTimeout);
            if (resp.Status == CommandStatus.Ok) {
                InquiryScanResponse isr = (InquiryScanResponse)resp;
                inquiryScanInterval = isr.interval;
                inquiryScanWindow = isr.window;
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Writes the device name with SET_BT_NAME and waits operationTimeout.
        /// </summary>
        public ErrorCode StoreName(String name) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.StoreName(name);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_BT_NAME, this.operationTimeout);
            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// name stays null unless an Ok reply supplies a StringResponse.
        /// </summary>
        public ErrorCode GetName(out String name) {
            name = null;
            
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_BT_NAME);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_BT_NAME, this.operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                StringResponse sr = (StringResponse)resp;
                name = sr.str;
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Writes the PIN stored on the device; it doesn't change the driver's own pinCode field.
        /// </summary>
        public ErrorCode StorePinCode(String pin) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.StorePin(pin);
            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_BT_PIN, this.operationTimeout);
            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// pin stays null unless an Ok reply supplies a StringResponse.
        /// </summary>
        public ErrorCode GetPinCode(out String pin) {
            pin = null;
            
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_BT_PIN);

            // Push the command
            sCommandBuf.PushCmd(cmd);
                      // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_BT_PIN, this.operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                StringResponse sr = (StringResponse)resp;
                pin = sr.str;
                return ErrorCode.Success;
            }
            pin = null;
            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Switches the device to block-read mode for the given index through SET_MODE.
        /// </summary>
        internal ErrorCode BeginReadBlock(int blockIndex) {
            return SetOperatingMode(ConnectedOpMode.READ_BLOCK, blockIndex);
        }

        /// <summary>
        /// Carries the block to write along with the index in the SET_MODE packet.
        /// </summary>
        internal ErrorCode BeginWriteBlock(int blockIndex, Block b) {
            return SetOperatingMode(ConnectedOpMode.WRITE_BLOCK, b, blockIndex);
        }

        /// <summary>
        /// Modes that take no block index pass 0.
        /// </summary>
        internal ErrorCode BeginButtonPress() {
            return SetOperatingMode(ConnectedOpMode.REACTIVE, 0);
        }

        internal ErrorCode BeginSelectTagId() {
            return SetOperatingMode(ConnectedOpMode.TAGID, 0);
        }
#endregion

        /// <summary>
        /// On a Bluetooth stack the connection is asynchronous: Success only means the request was
        /// accepted, the state stays PENDING, and the comm connect event later drives TakeAction.
        /// The serial path opens the port and marks the reader activated at once.
        /// </summary>
        public ErrorCode Activate() {
            if (_bluetooth != null) {
                _bluetooth.DeviceAddress     = devAddr;
                _bluetooth.CurrentPinCode    = this.pinCode;

                bool suc = _bluetooth.BeginConnection();

                if (suc) {
                    BTState = BluetoothState.PENDING;
                    return ErrorCode.Success;
                } else {
                    BTState = BluetoothState.DISCONNECTED;
                    return ErrorCode.ConnectFailed;
                }
            } else {
                CManager.Serial.Connect();
                m_ReaderActivated = true;
                return ErrorCode.Success;
            }
        }

        /// <summary>
        /// On a Bluetooth stack the flags are cleared later by the disconnect event through
        /// TakeAction; the serial path closes the port and clears ReaderActivated at once.
        /// </summary>
        public ErrorCode Deactivate() {
            if (_bluetooth != null) {
                log.debug("Bluetooth::Deactivate(): Beginning device deactivation...");
                _bluetooth.BeginDisconnection();
                return ErrorCode.Success;
            } else {
                CManager.Serial.Disconnect();
                m_ReaderActivated = false;
                return ErrorCode.Success;
            }
        }

        /// <summary>
        /// Fixed capability values; the multi-block limits report 4 blocks per read or write.
        /// </summary>
        public bool MultiReadAble {
            get {
                return true;
            }
        }

        public bool MultiWriteAble {
            get {
                return true;
            }
        }

        public int MultiReadMaxBlockCount {
            get {
                return 4;
            }
        }

        public int MultiWriteMaxBlockCount {
            get {
                return 4;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Explicit disposal; passing true also suppresses the finalizer.
        /// </summary>
        public void Dispose() {
            Dispose (true);
        }
        /// <summary>
        /// Stops the power monitor first so a resume can't trigger Deactivate during teardown, then
        /// stops the worker threads, then releases the stack. The disposed flag keeps repeat calls
        /// from doing anything.
        /// </summary>
        protected void Dispose(bool disposing) {
            if(!(disposed)) {
                if(m_PowerMonitor!=null) {
                    m_PowerMonitor.StopPowerMonitor();
                }

                StopThreads();

                if (_bluetooth != null) {
                    _bluetooth.Clean();
                }

                disposed = true;

                if (disposing) {
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion

        /// <summary>
        /// These four pass straight to _bluetooth, so they are only usable under a Bluetooth
        /// connection method.
        /// </summary>
        internal bool StartDeviceSearch() {
            return _bluetooth.StartDeviceSearch();
        }

        internal void StopDeviceSearch() {
            _bluetooth.StopDeviceSearch();
        }

        internal Device[] GetDevices() {
            return _bluetooth.GetDevices();
        }

        internal int GetDeviceCount() {
            return _bluetooth.GetDeviceCount();
        }

        /// <summary>
        /// Hands the stored address and PIN to the stack first, because auto-connect targets that
        /// device; it returns false under serial.
        /// </summary>
        internal bool AutoConnect(bool op) {
            if (_bluetooth != null) {
                // The stored device address and the PIN are handed to the stack first, because
                // auto-connect targets that device.
                _bluetooth.DeviceAddress = DeviceAddress;
                _bluetooth.CurrentPinCode = this.pinCode;
                if(_bluetooth.AutoConnect(op)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false under serial; otherwise the stack's own result.
        /// </summary>
        internal bool Bond(byte[] addr, string pinCode) {
            if (_bluetooth == null) return false;
            return _bluetooth.Bond(addr, pinCode);
        }

        internal bool UnBond(byte[] addr) {
            if (_bluetooth == null) return false;
            return _bluetooth.UnBond(addr);
        }

        /// <summary>
        /// Loop body for an event thread. It checks the queue every 1 ms until tm.StopThread
        /// becomes true, then calls RegisterStop.
        /// </summary>
        internal void CheckForAsyncEvents() {
            while (!tm.StopThread) {
                if (eventQueue.HasUnraisedEvents) {
                    CheckQueueInvoke();
                }
                Thread.Sleep(1);
            }
            tm.RegisterStop();            
        }

        /// <summary>
        /// Raise returns the type of the next queued event, and the matching Raise method runs
        /// through Control.Invoke. Invoke blocks this thread until the handler has finished on the
        /// control's thread. A type not listed is dropped silently.
        /// </summary>
        private void CheckQueueInvoke() {
            AsyncEventType ty = eventQueue.Raise();
            Control    sync = this.tm.Invoker;
            IAsyncEvents sink = tm.EventSink;
            switch (ty) {
                case AsyncEventType.Select:
                    sync.Invoke(new EventHandler(sink.RaiseAsyncTagid));
                    break;

                case AsyncEventType.Read:
                    sync.Invoke(new EventHandler(sink.RaiseAsyncReadBlock));
                    break;

                case AsyncEventType.Wrote:
                    sync.Invoke(new EventHandler(sink.RaiseAsyncWriteBlock));
                    break;

                case AsyncEventType.Button:
                    sync.Invoke(new EventHandler(sink.RaiseAsyncButtonPress));
                    break;

                case AsyncEventType.ReadBlocks:
                    sync.Invoke(new EventHandler(sink.RaiseAsyncReadBlocks));
                    break;
            }
        }

        /// <summary>
        /// The RaiseAsync methods have the EventHandler shape so they can be wrapped for
        /// Control.Invoke; sender and e are ignored.
        /// </summary>
        public void RaiseAsyncReadBlock(object sender, EventArgs e) {
            if (asyncReadBlock != null) asyncReadBlock();
        }

        public void RaiseAsyncWriteBlock(object sender, EventArgs e) {
            if(asyncWroteBlock != null) asyncWroteBlock();
        }

        public void RaiseAsyncTagid(object sender, EventArgs e) {
            if(asyncTagIdRead != null) asyncTagIdRead();
        }

        public void RaiseAsyncButtonPress(object sender, EventArgs e) {
            if(asyncButtonPress != null) asyncButtonPress();
        }

        public void RaiseAsyncReadBlocks(object sender, EventArgs e) {
            if(asyncReadBlocks != null) asyncReadBlocks();
        }

        /// <summary>
        /// Unlike f_OnConnectFailed, this forwards the sender and arguments it was invoked with.
        /// </summary>
        public void RaiseConnectFailed(object sender, EventArgs e) {
            if (connectFailed != null) connectFailed(sender, e);
        }

#region private get/set methods
        /// <summary>
        /// Set the connected operation mode
        /// </summary>
        /// <param name="mode">The connected operation mode</param>
        /// <param name="index">The block index</param>
        private ErrorCode SetOperatingMode(ConnectedOpMode mode, int index) {
            // Modes without block data pass a null block.
            return SetOperatingMode(mode, null, index);
        }

        /// <summary>
        /// Every non-Ok reply maps to ReadFailed, whichever mode was requested.
        /// </summary>
        private ErrorCode SetOperatingMode(ConnectedOpMode mode, Block b, int index) {
            ErrorCode ret;
        
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetOperatingMode(mode, b, index);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.SET_MODE, this.operationTimeout);

            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.ReadFailed;
            }
            return ret;
        }

        /// <summary>
        /// Builds the packet by hand: command byte first, payload length 6 at offset 2, then the
        /// date and time one byte each, with SetCheckSum filling in the checksum. The year is sent
        /// as its offset from 2000, so it must lie between 2000 and 2255 to fit a byte.
        /// </summary>
        public ErrorCode SetTime(DateTime time) {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            byte[] buf = new byte[10];
            buf[0] = (byte)Definitions.CMD.SET_TIME;
            buf[2] = (byte)6; //size
            buf[3] = (byte)(time.Year - 2000);
            buf[4] = (byte)time.Month;
            buf[5] = (byte)time.Day;
            buf[6] = (byte)time.Hour;
            buf[7] = (byte)time.Minute;
            buf[8] = (byte)time.Second;

            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_TIME, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Throws before sending when the reader isn't activated; on failure time is
        /// DateTime.MinValue.
        /// </summary>
        public ErrorCode GetTime(out DateTime time) {
            time = DateTime.MinValue;

            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            // Commands without a payload use a four-byte frame holding only the command byte, the
            // length bytes and room for the checksum.
            byte[] buf = new byte[4];
            buf[0] = (byte)Definitions.CMD.GET_TIME;
            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_TIME, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                DateTimeResponse dtr = (DateTimeResponse)resp;
                time = dtr.dt;
                return ErrorCode.Success;
            }

            time = DateTime.MinValue;

            return ErrorCode.CommandFailed;
        }
        
        /// <summary>
        /// count is 0 on failure; on success it is the device's stored entry count from an
        /// IntegerResponse.
        /// </summary>
        public ErrorCode GetTagCount(out int count) {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            count = -1;

            byte[] buf = new byte[4];
            buf[0] = (byte)Definitions.CMD.GET_ENTRY_COUNT;
            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp
                = WaitForResponse(Definitions.CMD.GET_ENTRY_COUNT, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                IntegerResponse ir = (IntegerResponse)resp;
                count = ir.number;
                return ErrorCode.Success;
            }

            count = 0;

            return ErrorCode.CommandFailed;
        }
        
        /// <summary>
        /// Sends a two-byte payload holding the entry index high byte first, so index 300 becomes
        /// 0x01, 0x2C; only the low 16 bits are sent. On success the first entry of the reply's
        /// list is returned.
        /// </summary>
        public ErrorCode GetTag(int index, out Tag tag) {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            byte[] buf = new byte[6];
            tag = null;

            buf[0] = (byte)Definitions.CMD.GET_ENTRY;
            buf[1] = (byte)0;
            buf[2] = (byte)2;
            buf[3] = (byte)(index >> 8);
            buf[4] = (byte)(index);

            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_ENTRY, operationTimeout);

            log.debug("IDBlueDriver::GetTag end " + index);

            log.debug("IDBlueDriver::GetTag Response: " + resp.ToString());
            if (resp.Status == CommandStatus.Ok) {
                EntryResponse er = (EntryResponse)resp;
                tag = er.entryList[0];
                return ErrorCode.Success;
            }

            tag = null;
            
            return ErrorCode.CommandFailed;
        }
        
        /// <summary>
        /// Allows fifteen times operationTimeout, which is 45 s at the default 3000 ms.
        /// </summary>
        public ErrorCode ClearTagList() {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            byte[] buf = new byte[4];
            buf[0] = (byte)Definitions.CMD.CLEAR_ENTRIES;
            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.CLEAR_ENTRIES, operationTimeout * 15);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Throws before sending when the reader isn't activated, then waits operationTimeout for
        /// the POWER_DOWN reply.
        /// </summary>
        public ErrorCode PowerDown() {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            byte[] buf = new byte[4];
            buf[0] = (byte)Definitions.CMD.POWER_DOWN;
            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.POWER_DOWN, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Throws before sending when the reader isn't activated, then waits operationTimeout for
        /// the RESET_STATE reply.
        /// </summary>
        public ErrorCode ResetState() {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            byte[] buf = new byte[4];
            buf[0] = (byte)Definitions.CMD.RESET_STATE;
            PacketGenerator.SetCheckSum(ref buf);

            Command cmd = new Command();
            cmd.Data = buf;

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.RESET_STATE, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Once the device acknowledges, the link is torn down with Deactivate, since the device's
        /// radio is going off.
        /// </summary>
        public ErrorCode TurnOffBT() {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }
        
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.TURN_OFF_BT);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp
                = WaitForResponse(Definitions.CMD.TURN_OFF_BT, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                Deactivate();
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// The local handler only switches after the device acknowledges. If the protocol has no
        /// entry in ProtocolList, SetProtocolHandler throws NotSupportedException after the device
        /// has already changed.
        /// </summary>
        public ErrorCode SetProtocol(RFIDProtocol protocol) {
            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetProtocol(protocol);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            Response resp
                = WaitForResponse(Definitions.CMD.SET_RF_PROTOCOL, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                SetProtocolHandler(protocol);
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Reads the device's protocol without touching the local handler; on failure protocol
        /// keeps the ISO15693 default.
        /// </summary>
        public ErrorCode GetProtocol(out RFIDProtocol protocol) {
            protocol = RFIDProtocol.ISO15693;

            if (!ReaderActivated) {
                throw new IDBlueNotConnectedException("IDBlue™ must be connected for this operation");
            }

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_RF_PROTOCOL);
            // Push the command
            sCommandBuf.PushCmd(cmd);
                      // Wait for the command to time out
            Response resp
                = WaitForResponse(Definitions.CMD.GET_RF_PROTOCOL, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                ProtocolResponse pr = (ProtocolResponse)resp;
                protocol = pr.protocol;
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// After a power resume the link is deactivated so it has to be rebuilt.
        /// </summary>
        private void m_PowerMonitor_PowerResumed() {
            Deactivate();
        }

        /// <summary>
        /// Uses responseTimeout, as the tag operations do, rather than operationTimeout.
        /// </summary>
        public ErrorCode LockBlock(byte[] tagId, int blockIndex) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.LockBlock(tagId, blockIndex);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.LOCK_BLOCK, this.responseTimeout);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Writes the mode the device uses while disconnected, waiting operationTimeout for the
        /// reply.
        /// </summary>
        public ErrorCode SetDisconnectedOpMode(DisconnectedOpMode mode) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetDisconnectedOpMode(mode);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp
                = WaitForResponse(Definitions.CMD.SET_DISCONNECTED_MODE, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// mode stays TAG_STORE unless an Ok reply supplies another value.
        /// </summary>
        public ErrorCode GetDisconnectedOpMode(out DisconnectedOpMode mode) {
            mode = DisconnectedOpMode.TAG_STORE;

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_DISCONNECTED_MODE);
            // Push the command
            sCommandBuf.PushCmd(cmd);
                      // Wait for the command to time out
            Response resp
                = WaitForResponse(Definitions.CMD.GET_DISCONNECTED_MODE, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                DisconnectedModeResponse dmr = (DisconnectedModeResponse)resp;
                mode = dmr.opMode;
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Writes the buzzer setting with SET_BUZZER and waits operationTimeout.
        /// </summary>
        public ErrorCode SetBuzzer(bool enabled) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetBuzzer(enabled);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.SET_BUZZER, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// enabled stays false unless an Ok reply supplies a BoolResponse.
        /// </summary>
        public ErrorCode GetBuzzer(out bool enabled) {
            enabled = false;

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_BUZZER);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response resp = WaitForResponse(Definitions.CMD.GET_BUZZER, operationTimeout);

            if (resp.Status == CommandStatus.Ok) {
                BoolResponse br = (BoolResponse)resp;
                enabled = br.data;
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Has side effects: on success it switches the protocol handler and recomputes
        /// responseTimeout from OpTimeout, which is why TakeAction can rely on it during the
        /// handshake.
        /// </summary>
        public ErrorCode GetSessionConfig(out Configuration conf, int timeout) {
            conf = null;

            Command cmd = new Command();
            cmd.Data = PacketGenerator.SimpleCommand(Definitions.CMD.GET_SESSION_CONFIG);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.GET_SESSION_CONFIG, timeout);

            if (response.Status == CommandStatus.Ok) {
                ConfigurationResponse resp = (ConfigurationResponse)response;
                conf = resp.conf;

                this.SetProtocolHandler(conf.Protocol);
                this.responseTimeout = (conf.OpTimeout + 1) * 1000;

                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Same query with the standard operationTimeout.
        /// </summary>
        public ErrorCode GetSessionConfig(out Configuration conf) {
            return GetSessionConfig(out conf, operationTimeout);
        }

        /// <summary>
        /// After the device acknowledges, mirrors the new protocol and OpTimeout locally, as
        /// GetSessionConfig does after a read.
        /// </summary>
        public ErrorCode SetSessionConfig(Configuration conf) {
            Command cmd = new Command();
            cmd.Data = PacketGenerator.SetConfig(Definitions.CMD.SET_SESSION_CONFIG, conf);

            // Push the command
            sCommandBuf.PushCmd(cmd);

            // Wait for the command to time out
            Response response = WaitForResponse(Definitions.CMD.SET_SESSION_CONFIG, operationTimeout);

            if (response.Status == CommandStatus.Ok) {
                SetProtocolHandler(conf.Protocol);
                this.responseTimeout = (conf.OpTimeout + 1) * 1000;

                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Pushes an empty command and waits with a zero timeout. Queued replies are drained until
        /// one is a NACK, a Timeout or an Error; if the queue empties first, the first 10 ms sleep
        /// already exceeds 0 ms and a Timeout is returned. Success needs a queued NACK reply with
        /// Ok status.
        /// </summary>
        public ErrorCode FakeOperation() {
            Command cmd = new Command();
            cmd.Data = new byte[] { };

            // Push the command
            sCommandBuf.PushCmd(cmd);

            Response response = WaitForResponse(Definitions.CMD.NACK, 0);

            if (response.Status == CommandStatus.Ok) {
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        public ErrorCode GetProperty(Property p, ref object propertyValue) {
            // Property metadata supplies the wire code and the converter for the raw reply; an
            // unknown property throws before anything is sent.
            Common.Properties.PropertyManager mgr = new Common.Properties.PropertyManager();
            PropertyMeta pm = mgr.GetPropertyInfo(p);

            if (pm == null) {
                throw (new ArgumentException("Could not get meta information for property: " + p.ToString()));
            }

            Command cmd = new Command();
            cmd.Data = PacketGenerator.GetProperty(pm.PropertyCode);

            sCommandBuf.PushCmd(cmd);
            // Waits operationTimeout, while the internal overload below waits responseTimeout.
            Response response = WaitForResponse(Definitions.CMD.GET_PROPERTY, operationTimeout);

            if (response.Status == CommandStatus.Ok) {
                propertyValue = pm.ConvertBuffer(response.Buffer);
                return ErrorCode.Success;
            }

            return ErrorCode.CommandFailed;
        }

        /// <summary>
        /// Sets the connected state, reads the default configuration and then the protocol, and
        /// adjusts the timeout and handler from them. Any exception is only logged, so
        /// deviceActivated is raised even after a failed setup.
        /// </summary>
        private void iBT_OnConnected(object sender, EventArgs e) {
            if (!_closing) {
                this.BTState           = BluetoothState.CONNECTED;
                this.m_ReaderActivated = true;

                try {
                    // Try to set the timeout for our commands based on the current values
                    // in the IDBlue
                    Configuration conf = null;
                    ErrorCode ec = this.GetConfiguration(out conf);

                    if (ec == ErrorCode.Success) {
                        this.responseTimeout = (conf.OpTimeout + 1) * 1000;
                        this.SetProtocolHandler(conf.Protocol);

                        this.BootLoad = Definitions.BootLoadMode.Stopped;

                        RFIDProtocol proto;
                        ec = GetProtocol(out proto);

                        if (ec == ErrorCode.Success) {
                            SetProtocolHandler(proto);
                        }
                    } else {
                        // Fallback timeout when the default configuration can't be read.
                        this.responseTimeout = 2 * 1000;
                    }
                } catch (Exception ex) {
                    log.error(ex.ToString());
                }

                if (deviceActivated != null) deviceActivated();
            }
        }

        /// <summary>
        /// Raises deviceDeactivated only if the reader had been activated, so a disconnect that
        /// follows a failed or pending connection isn't reported.
        /// </summary>
        private void iBT_OnDisconnected(object sender, EventArgs e) {
            if (!_closing) {
                bool _normalizeBT = true;
                if (this.m_ReaderActivated) {
                    _normalizeBT = true;
                } else {
                    _normalizeBT = false;
                }

                this.BTState           = BluetoothState.DISCONNECTED;
                this.m_ReaderActivated = false;

                if (_normalizeBT && deviceDeactivated != null) deviceDeactivated();
            }
        }

        private void iBT_OnSearchCompleted(object sender, EventArgs e) {
            if(!_closing) {
                if (searchComplete!=null) searchComplete();
            }
        }

        /// <summary>
        /// Linear search over ProtocolList, first match wins; a protocol with no handler throws
        /// NotSupportedException and leaves the current handler in place.
        /// </summary>
        private void SetProtocolHandler(RFIDProtocol protocol) {
            foreach (IRfidProtocol p in ProtocolList) {
                if (p.Protocol == protocol) {
                    this.protocol = p;
                    return;
                }
            }

            throw new NotSupportedException("Support for protocol " + protocol + " not implemented in this driver");
        }

#region properties
        /// <summary>
        /// Each property accessor below is a device round trip through GetProperty or SetProperty
        /// and throws IDBluePropertyErrorException when the reply isn't Ok.
        /// </summary>
        public bool ContinuousModeEnabled {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.ContinuousScanEnable, ref response);

                if (ec == ErrorCode.Success) {
                    BoolResponse b = response as BoolResponse;
                    return b.data;
                } else {
                    throw new IDBluePropertyErrorException("ContinuousModeEnabled", "Could not obtain value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.ContinuousScanEnable, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("ContinuousModeEnabled",
                        "Could not set value of property to " + value);
                }
            }
        }

        public bool RequireTimestamp {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.EnforceTimestamp, ref response);

                if (ec == ErrorCode.Success) {
                    BoolResponse b = response as BoolResponse;
                    return b.data;
                } else {
                    throw new IDBluePropertyErrorException("RequireTimestamp", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.EnforceTimestamp, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("RequireTimestamp",
                        "Could not set value of property to " + value);
                }
            }
        }

        /// <summary>
        /// Unlike most getters here, a reply of the wrong type is also turned into
        /// IDBluePropertyErrorException instead of a null dereference.
        /// </summary>
        public int DuplicateElimination {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.DuplicateElimination, ref response);

                if (ec == ErrorCode.Success) {
                    IntegerResponse i = response as IntegerResponse;

                    if (i == null) {
                        throw new IDBluePropertyErrorException("DuplicateElimination", "Could not get value of property");
                    }

                    return i.number;
                } else {
                    throw new IDBluePropertyErrorException("DuplicateElimination", "Could not get value of property");
                }
            }

            set {
                // Rounds toward zero to a multiple of 125: 1100 becomes 1000 and 124 becomes 0.
                // The error message reports the value before rounding.
                int adjVal = value - (value % 125);

                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.DuplicateElimination, adjVal, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("DuplicateElimination",
                        "Could not set value of property to " + value);
                }
            }
        }

        public bool BuzzerEnabled {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.Buzzer, ref response);

                if (ec == ErrorCode.Success) {
                    BoolResponse b = response as BoolResponse;

                    if (b == null) {
                        throw new IDBluePropertyErrorException("BuzzerEnabled", "Could not get value of property");
                    }

                    return b.data;
                } else {
                    throw new IDBluePropertyErrorException("BuzzerEnabled", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.Buzzer, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("BuzzerEnabled",
                        "Could not set value of property to " + value);
                }
            }
        }

        public DisconnectedOpMode DisconnectedMode {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.DisconnectedMode, ref response);

                if (ec == ErrorCode.Success) {
                    DisconnectedModeResponse dm = response as DisconnectedModeResponse;
                    return dm.opMode;
                } else {
                    throw new IDBluePropertyErrorException("DisconnectedMode", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.DisconnectedMode, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("DisconnectedMode",
                        "Could not set value of property  to " + value);
                }
            }
        }

        public RFIDProtocol RfidProtocol {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.RfidProtocol, ref response);

                if (ec == ErrorCode.Success) {
                    ProtocolResponse pr = response as ProtocolResponse;
                    return pr.protocol;
                } else {
                    throw new IDBluePropertyErrorException("RfidProtocol", "Could not get value of property");
                }
            }

            // The local handler switches only after the device accepts the change.
            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.RfidProtocol, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("RfidProtocol",
                        "Could not set value of property to: " + value);
                }
                // As in SetProtocol, the handler follows once the device has acknowledged.
                SetProtocolHandler(value);
            }
        }

        public DateTime Timestamp {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.TimeStamp, ref response);

                if (ec == ErrorCode.Success) {
                    DateTimeResponse dt = response as DateTimeResponse;
                    return dt.dt;
                } else {
                    throw new IDBluePropertyErrorException("Timestamp", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.TimeStamp, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("Timestamp",
                        "Could not set value of property to: " + value);
                }
            }
        }

        /// <summary>
        /// Convert.ToUInt16 throws OverflowException if the device reports a number outside 0 to
        /// 65535.
        /// </summary>
        public UInt16 DeviceTimeout {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.DeviceTimeout, ref response);

                if (ec == ErrorCode.Success) {
                    IntegerResponse dt = response as IntegerResponse;
                    return Convert.ToUInt16(dt.number);
                } else {
                    throw new IDBluePropertyErrorException("DeviceTimeout", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.DeviceTimeout, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("DeviceTimeout",
                        "Could not set value of property to " + value);
                }
            }
        }

        public UInt16 RfidTimeout {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.RfidTimeout, ref response);

                if (ec == ErrorCode.Success) {
                    IntegerResponse dt = response as IntegerResponse;
                    return Convert.ToUInt16(dt.number);
                } else {
                    throw new IDBluePropertyErrorException("RfidTimeout", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.RfidTimeout, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("RfidTimeout",
                        "Could not set value of property to " + value);
                }
            }
        }

        public UInt16 BluetoothTimeout {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.BluetoothTimeout, ref response);

                if (ec == ErrorCode.Success) {
                    IntegerResponse dt = response as IntegerResponse;
                    return Convert.ToUInt16(dt.number);
                } else {
                    throw new IDBluePropertyErrorException("BluetoothTimeout", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.BluetoothTimeout, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("BluetoothTimeout",
                        "Could not set value of property to " + value);
                }
            }
        }

        public ConnectedOpMode ConnectedMode {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.ConnectedMode, ref response);

                if (ec == ErrorCode.Success) {
                    ConnectedOpModeResponse m = response as ConnectedOpModeResponse;
                    return m.opMode;
                } else {
                    throw new IDBluePropertyErrorException("ConnectedOpMode", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.ConnectedMode, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("ConnectedOpMode",
                        "Could not set value of property");
                }
            }
        }

        /// <summary>
        /// The device reports block count and block index as single bytes, so the getters return
        /// values from 0 to 255.
        /// </summary>
        public int BlockCount {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.BlockCount, ref response);

                if (ec == ErrorCode.Success) {
                    ByteResponse br = response as ByteResponse;
                    return br.data;
                } else {
                    throw new IDBluePropertyErrorException("BlockCount", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.BlockCount, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("BlockCount",
                        "Could not set value of property to " + value);
                }
            }
        }

        public int BlockIndex {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.BlockIndex, ref response);

                if (ec == ErrorCode.Success) {
                    ByteResponse br = response as ByteResponse;
                    return br.data;
                } else {
                    throw new IDBluePropertyErrorException("BlockIndex", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.BlockIndex, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("BlockIndex",
                        "Could not set value of property to " + value);
                }
            }
        }

        public byte[] BlockData {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.BlockData, ref response);

                if (ec == ErrorCode.Success) {
                    ByteArrayResponse br = response as ByteArrayResponse;
                    return br.data;
                } else {
                    throw new IDBluePropertyErrorException("BlockData", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.BlockData, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("BlockData",
                        "Could not set value of property to " + value);
                }
            }
        }

        public int ContinuousScanTimeout {
            get {
                Response response = null;
                ErrorCode ec = GetProperty(Property.ContinuousScanTimeout, ref response);

                if (ec == ErrorCode.Success) {
                    IntegerResponse i = response as IntegerResponse;
                    return i.number;
                } else {
                    throw new IDBluePropertyErrorException("ContinuousScanTimeout", "Could not get value of property");
                }
            }

            set {
                Response resp = null;
                ErrorCode ret = this.SetProperty(Property.ContinuousScanTimeout, value, ref resp);

                if (ret != ErrorCode.Success) {
                    throw new IDBluePropertyErrorException("ContinuousScanTimeout",
                        "Could not set value of property to " + value);
                }
            }
        }
#endregion

        /// <summary>
        /// Overloads fill the unused arguments with index 0, count 0 and an empty Block.
        /// </summary>
        public ErrorCode SetConnectedProperty(ConnectedOpMode mode) {
            return this.SetConnectedProperty(mode, 0, 0, new Block());
        }

        public ErrorCode SetConnectedProperty(ConnectedOpMode mode, int index) {
            return this.SetConnectedProperty(mode, index, 0, new Block());
        }

        public ErrorCode SetConnectedProperty(ConnectedOpMode mode, int index, int count) {
            return this.SetConnectedProperty(mode, index, count, new Block());
        }

        /// <summary>
        /// Sets the connected mode and then any mode-specific properties, one round trip each. It
        /// checks resp.Status after each SetProperty rather than the ErrorCode and stops at the
        /// first non-Ok reply. Index and count are cast to byte, so they must be 0 to 255.
        /// </summary>
        public ErrorCode SetConnectedProperty(ConnectedOpMode mode, int index, int count, Block b) {
            ErrorCode ret = ErrorCode.CommandFailed;
            Response resp = null;

            switch (mode) {
                case ConnectedOpMode.REACTIVE: {
                        this.SetProperty(Property.ConnectedMode, mode, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        ret = ErrorCode.Success;
                    }
                    break;

                case ConnectedOpMode.READ_BLOCK: {
                        this.SetProperty(Property.ConnectedMode, mode, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        this.SetProperty(Property.BlockIndex, (byte)index, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        ret = ErrorCode.Success;
                    }
                    break;

                case ConnectedOpMode.TAGID: {
                        this.SetProperty(Property.ConnectedMode, mode, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        ret = ErrorCode.Success;
                    }
                    break;

                case ConnectedOpMode.WRITE_BLOCK: {
                        this.SetProperty(Property.ConnectedMode, mode, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        ret = ErrorCode.Success;
                        
                        // Block data is sent only after the device has accepted WRITE_BLOCK mode.
                        this.SetProperty(Property.BlockData, b.Data, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        ret = ErrorCode.Success;
                    }
                    break;

                case ConnectedOpMode.READ_BLOCKS: {
                        this.SetProperty(Property.ConnectedMode, mode, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            break;
                        }

                        this.SetProperty(Property.BlockIndex, (byte)index, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            // Returning here instead of breaking gives the same result,
                            // CommandFailed.
                            return ret;
                        }

                        this.SetProperty(Property.BlockCount, (byte)count, ref resp);

                        if (resp.Status != CommandStatus.Ok) {
                            ret = ErrorCode.CommandFailed;
                            return ret;
                        }

                        ret = ErrorCode.Success;
                    }
                    break;

                default:
                    // Any mode without a case throws before anything is sent.
                    throw new ArgumentException("Connected mode not supported: " + mode);
            }

            return ret;
        }

        /// <summary>
        /// Low-level property read used by the typed accessors; response is always set on return,
        /// and failure maps to ReadFailed.
        /// </summary>
        internal ErrorCode GetProperty(Property prop, ref Response response) {
            Command cmd = ch.GenerateCommand(Definitions.CMD.GET_PROPERTY, prop);
            sCommandBuf.PushCmd(cmd);
            
            response = WaitForResponse(Definitions.CMD.GET_PROPERTY, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.ReadFailed;
            }

            return ret;
        }

        /// <summary>
        /// The value is passed as an object to GenerateCommand, which encodes it for the property;
        /// failure maps to CommandFailed.
        /// </summary>
        internal ErrorCode SetProperty(Property prop, object val, ref Response response) {
            Command cmd = ch.GenerateCommand(Definitions.CMD.SET_PROPERTY, prop, val);
            sCommandBuf.PushCmd(cmd);

            response = WaitForResponse(
                Definitions.CMD.SET_PROPERTY, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }

        /// <summary>
        /// Asks the device to load its stored defaults as the current session settings.
        /// </summary>
        public ErrorCode RestoreDefaults() {
            Command cmd = ch.GenerateCommand(Definitions.CMD.LOAD_DEFAULT_AS_SESSION);
            sCommandBuf.PushCmd(cmd);

            Response response = WaitForResponse(
                Definitions.CMD.LOAD_DEFAULT_AS_SESSION, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }

        /// <summary>
        /// Builds a default PropertyProfile, writes it to the device, then saves the session as the
        /// device defaults. Any exception from parsing or from a property setter is logged and
        /// turned into CommandFailed, so earlier properties may already be applied.
        /// </summary>
        public ErrorCode RestoreFactoryDefaults() {
            ErrorCode ret = ErrorCode.CommandFailed;
            try {
                PropertyProfile defProf = new PropertyProfile();
                defProf.SetToDefaults();
                
                this.PushProfileToDevice(defProf);
                this.SaveDefaults();

                ret = ErrorCode.Success;
            } catch (Exception ex) {
                ret = ErrorCode.CommandFailed;
                log.error(ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Stores the device's current session settings as its defaults.
        /// </summary>
        public ErrorCode SaveDefaults() {
            Command cmd = ch.GenerateCommand(Definitions.CMD.SAVE_SESSION_AS_DEFAULT);
            sCommandBuf.PushCmd(cmd);
            
            Response response = WaitForResponse(
                Definitions.CMD.SAVE_SESSION_AS_DEFAULT, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }

        /// <summary>
        /// Applies each non-null profile field in turn through the typed properties, each its own
        /// round trip that throws on failure, so a failure part way leaves the earlier fields
        /// applied. UInt16.Parse and bool.Parse throw FormatException on malformed text.
        /// </summary>
        internal void PushProfileToDevice(PropertyProfile profile) {
            if (profile.ConnectedMode != null) {
                ConnectedOpMode cm = (ConnectedOpMode)CtxEnum.Parse(typeof(ConnectedOpMode), profile.ConnectedMode, true);
                // Connected mode goes through SetConnectedProperty with index 0 rather than the
                // ConnectedMode property.
                this.SetConnectedProperty(cm, 0);
            }

            if (profile.DisconnectedMode != null) {
                DisconnectedOpMode dm = (DisconnectedOpMode)CtxEnum.Parse(typeof(DisconnectedOpMode), profile.DisconnectedMode, true);
                this.DisconnectedMode = dm;
            }

            if (profile.DeviceTimeout != null) {
                UInt16 devTimeout = UInt16.Parse(profile.DeviceTimeout);
                this.DeviceTimeout = devTimeout;
            }

            if (profile.RfidTimeout != null) {
                UInt16 rfidTimeout = UInt16.Parse(profile.RfidTimeout);
                this.RfidTimeout = rfidTimeout;
            }

            if (profile.BluetoothTimeout != null) {
                UInt16 btTimeout = UInt16.Parse(profile.BluetoothTimeout);
                this.BluetoothTimeout = btTimeout;
            }

            if (profile.RfidProtocol != null) {
                RFIDProtocol rp = (RFIDProtocol)CtxEnum.Parse(typeof(RFIDProtocol), profile.RfidProtocol, true);
                // The RfidProtocol setter also switches the local protocol handler.
                this.RfidProtocol = rp;
            }

            if (profile.BuzzerEnabled != null) {
                bool buzzEn = bool.Parse(profile.BuzzerEnabled);
                this.BuzzerEnabled = buzzEn;
            }

            if (profile.RequireTimestamp != null) {
                bool enforceTs = bool.Parse(profile.RequireTimestamp);
                this.RequireTimestamp = enforceTs;
            }

            if (profile.ContinuousScan != null) {
                bool csenable = bool.Parse(profile.ContinuousScan);
                this.ContinuousModeEnabled = csenable;
            }

            if (profile.DuplicateElimination != null) {
                // The DuplicateElimination setter rounds the value down to a multiple of 125.
                ushort dtimeout = ushort.Parse(profile.DuplicateElimination);
                this.DuplicateElimination = dtimeout;
            }
        }

        /// <summary>
        /// Fills the profile from nine device reads; every getter throws on failure, leaving the
        /// profile partly filled.
        /// </summary>
        internal void PullProfileFromDevice(PropertyProfile profile) {
            profile.ConnectedMode       = ConnectedMode.ToString();
            profile.DisconnectedMode    = DisconnectedMode.ToString();
            profile.DeviceTimeout       = DeviceTimeout.ToString();
            profile.RfidTimeout         = RfidTimeout.ToString();
            profile.BluetoothTimeout    = BluetoothTimeout.ToString();
            profile.RfidProtocol        = RfidProtocol.ToString();
            profile.BuzzerEnabled       = BuzzerEnabled.ToString();
            profile.RequireTimestamp    = RequireTimestamp.ToString();
            profile.ContinuousScan      = ContinuousModeEnabled.ToString();
        }

        public ErrorCode SimulateButtonPress() {
            // A TEST_OPERATION command naming the operation to perform.
            Command cmd = ch.GenerateCommand(Definitions.CMD.TEST_OPERATION, "SimulateButtonPress");
            sCommandBuf.PushCmd(cmd);

            Response response = WaitForResponse(Definitions.CMD.TEST_OPERATION, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }

        /// <summary>
        /// Sends SET_SCANNING with true and waits for a reply with command id TAG_STORE_CLEAR.
        /// </summary>
        public ErrorCode EnableScan() {
            Command cmd = ch.GenerateCommand(Definitions.CMD.SET_SCANNING, true);
            sCommandBuf.PushCmd(cmd);

            Response response = WaitForResponse(Definitions.CMD.TAG_STORE_CLEAR, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }

        /// <summary>
        /// Sends SET_SCANNING with false and waits for a reply with command id TAG_STORE_CLEAR.
        /// </summary>
        public ErrorCode DisableScan() {
            Command cmd = ch.GenerateCommand(Definitions.CMD.SET_SCANNING, false);
            sCommandBuf.PushCmd(cmd);

            Response response = WaitForResponse(Definitions.CMD.TAG_STORE_CLEAR, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }

        /// <summary>
        /// The beep type is encoded by GenerateCommand; the wait uses responseTimeout.
        /// </summary>
        public ErrorCode Beep(BeepType type) {
            Command cmd = ch.GenerateCommand(Definitions.CMD.BEEP, type);
            sCommandBuf.PushCmd(cmd);

            Response response = WaitForResponse(Definitions.CMD.BEEP, this.responseTimeout);

            ErrorCode ret;
            if (response.Status == CommandStatus.Ok) {
                ret = ErrorCode.Success;
            } else {
                ret = ErrorCode.CommandFailed;
            }

            return ret;
        }
#endregion
        #endregion

        /// <summary>
        /// Comm event handlers turn stack callbacks into TakeAction messages on the callback's
        /// thread.
        /// </summary>
        private void _bluetooth_OnConnected(object sender, EventArgs e) {
            TakeAction(MyMessage.DeviceConnected);
        }

        private void _bluetooth_OnDisconnected(object sender, EventArgs e) {
            TakeAction(MyMessage.DeviceDisconnected);
        }

        private void _bluetooth_OnSearchCompleted(object sender, EventArgs e) {
            TakeAction(MyMessage.InquiryComplete);
        }

        /// <summary>
        /// Routes straight to the sink's RaiseConnectFailed on the invoker's thread instead of
        /// through TakeAction.
        /// </summary>
        private void _bluetooth_OnConnectFailed(object sender, EventArgs e) {
            Control    sync = this.tm.Invoker;
            IAsyncEvents sink = tm.EventSink;

            sync.Invoke(new EventHandler(sink.RaiseConnectFailed));
        }

        /// <summary>
        /// Describes the Bluetooth stack in use, or a fixed label under serial.
        /// </summary>
        public string StackInformation {
            get {
                if (_bluetooth != null) {
                    return _bluetooth.StackInformation;
                } else {
                    return "Serial Access";
                }
            }
        }

        /// <summary>
        /// Handler for the form's connect-failed event; it passes this as the sender with empty
        /// EventArgs.
        /// </summary>
        private void f_OnConnectFailed() {
            if (connectFailed != null) connectFailed(this, new System.EventArgs());
        }
    }
}
