/*
 * Runs the serial link to an RFID tag reader as two polling loops that share one connection.
 * SerialThreadTX pops queued commands from the synced command buffer, clears pending replies and
 * writes each command; SerialThreadRX waits for input and calls ProcessResponse. ProcessResponse
 * reads one length-prefixed frame through ReadResponse, checks its XOR checksum and unwraps an
 * async prefix frame. It then hands the bytes to a registered command handler or to a
 * ReplyProcessor method. When the reader is activated, parsed replies go back to the command
 * buffer and async ones become events on the event queue. Both loops take the same lock object
 * around port access, so a write cannot interleave with a frame read, and both call RegisterStop
 * on the ThreadManager once its stop flag is raised.
 */
using System;
using System.Threading;
using Jalsavex.IDBlue.Common;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

using Jalsavex.IDBlue.Common.Utils;


namespace Jalsavex.IDBlue.Lowlevel
{
    #region CommManager class
    /// <summary>
    ///  This class implements communication to the baracoda rfid tag reader. 
    ///  It utilizes threads that constantly try to send commands in the asynchronous command buffer and reads responses from the reader in
    ///  a constant loop.
    /// </summary>
    class CommManager
    {
        #region variables
        private int m_CommPort;

        private const byte NAck = 0x1F;

        /// <summary>
        /// Shared with the caller: the TX loop pops commands from it and the RX loop pushes
        /// non-async replies into it, so anyone waiting on replies must use this same instance.
        /// </summary>
        internal SyncedCommandBuffer sCommandBuf;
        /// <summary>
        /// Receives the AsyncEventInfo items the RX loop builds for unsolicited reader messages
        /// such as button presses and tag reads.
        /// </summary>
        internal AsyncEventQueue eventQueue;

        /// <summary>
        /// Used by the RX loop to check ReaderActivated, and by ProcessResponse for the active tag
        /// protocol, which decides how write and lock replies are parsed.
        /// </summary>
        private IDBlueDriver drv;

        /// <summary>
        /// Byte waits poll up to this many times, sleeping timeOutDelay milliseconds between tries,
        /// so 50 × 20 ms gives roughly one second before a SerialTimeoutException.
        /// </summary>
        private int timeOutCount = 50;
        private int timeOutDelay = 20;

        /// <summary>
        /// Held by both loops around every call that touches commInterface: the flush, the write,
        /// the bytes-available check and the whole ProcessResponse read. This keeps a command from
        /// being written while a reply frame is half read.
        /// </summary>
        private object baracodaLibLock = new object();

        // "thread manager"
        // each comm manager needs its own set of the communication flags (the ones for
        // synchronizing with the threads.)  Otherwise there's no way to bring things
        // to a halt.
        private ThreadManager _tm;

        private Logging log;

        /// <summary>
        /// Leaves commInterface, Serial and ThreadMan unset. CommInterface and ThreadMan must be
        /// assigned before either loop starts or ProcessResponse is called, because those members
        /// dereference them without checks.
        /// </summary>
        public CommManager(SyncedCommandBuffer commandBuffer, AsyncEventQueue eventQueue, IDBlueConnectionMethod connMethod, IDBlueDriver driver)
        {
			sCommandBuf = commandBuffer;
			this.eventQueue = eventQueue;
            this.drv = driver;

            // Registry of per-command reply handlers that ProcessResponse consults before falling
            // back to its own switch.
            ch = new CommandManager();

            log = Logging.Instance;
        }

        public IComm CommInterface
        {
            get { return commInterface; }
            set { commInterface = value; }
        }

        /// <summary>
        /// Bootloader state checked by ProcessResponse: any value other than Stopped makes it
        /// discard all pending input. Here it is set to State when a boot notify byte arrives, and
        /// unlike BootLoadMode it is read and written without a lock.
        /// </summary>
        public Definitions.BootLoadMode BootLoad
        {
          get { return m_Bootload; }
            set { m_Bootload = value; }
        }

        /// <summary>
        /// Both loops read this on every pass, and while it is true they move no data, so it is
        /// read and written under lock(this) to share it across threads.
        /// </summary>
        public bool BootLoadMode
        {
            get
            {
                bool ret;
                lock (this)
                {
                    ret = m_BootLoadMode;
                }
                return ret;
            }

            set
            {
                lock (this)
                {
                    m_BootLoadMode = value;
                }
            }
        }

        /// <summary>
        /// Set by either loop once it sees BootLoadMode true, which means that loop has stopped
        /// sending or receiving; a loop that finds it already set leaves it alone.
        /// </summary>
        public bool BootLoadModeEntered
        {
            get
            {
                bool ret;
                lock (this)
                {
                    ret = m_BootLoadModeEntered;
                }
                return ret;
            }

            set
            {
                lock (this)
                {
                    m_BootLoadModeEntered = value;
                }
            }
        }

        public SerialIO Serial
        {
            get { return m_SerialIOComm; }
            set { m_SerialIOComm = value; }
        }

        /// <summary>
        /// Setting the port also pushes it into the serial options, so Serial must already be
        /// assigned or the setter throws a NullReferenceException.
        /// </summary>
        public int CommPort
        {
            get { return m_CommPort; }
            set {
              m_CommPort = value;
              m_SerialIOComm.SetOptions(value);
            }
        }

        public ThreadManager ThreadMan
        {
          get { return _tm; }
          set { _tm = value; }
        }

        /// <summary>
        /// Starts at Stopped, so replies are parsed until a boot notify byte is seen.
        /// </summary>
        private Definitions.BootLoadMode m_Bootload = Definitions.BootLoadMode.Stopped;

        private bool m_BootLoadModeEntered = false;
        #endregion

        private bool m_BootLoadMode = false;

        /// <summary>
        /// The transport that every read and write goes through; it is assigned from outside via
        /// CommInterface.
        /// </summary>
        internal IComm commInterface;
        private SerialIO m_SerialIOComm = null;

        #region read_response

        /// <summary>
        /// Reads one frame: a command byte, a two-byte big-endian length, that many payload bytes
        /// and one checksum byte, and returns all of them in order. For example, the length pair
        /// 0x01 0x2C gives len 300, so cnt 3 + 300 + 1 = 304 exceeds the 256-byte scratch buffer
        /// and a 304-byte buffer is made first. A first byte equal to BL_BOOT_NOTIFY short-circuits
        /// and returns just that single byte. A byte that does not arrive in time raises
        /// SerialTimeoutException from the read helpers.
        /// </summary>
        public void ReadResponse(out byte[] buffer)
        {
            int cnt = 0;
            ushort len = 0;
            byte checksum = 0;
            byte c = 0;
            byte b = 0;
            byte[] data = new byte[256];
            byte[] tmpBuffer = new byte[256];
            buffer = null;

            // The first byte is the command code, except for the bootloader notify byte, which
            // comes unframed.
            GetDataByte(ref b);
            if (b == Definitions.BL_BOOT_NOTIFY)
            {
                byte[] ret = new byte[1];
                ret[0] = Definitions.BL_BOOT_NOTIFY;
                buffer = ret;
                return;
            }

            tmpBuffer[cnt] = b;
            cnt++;
            GetDataByte(ref c);
            tmpBuffer[cnt] = c;
            cnt++;
            // The high byte of the length comes first, so 0x00 then 0x05 gives len 5.
            len = (ushort)(c << 8);
            checksum ^= c;
            GetDataByte(ref c);
            tmpBuffer[cnt] = c;
            cnt++;
            checksum ^= c;
            len = (ushort)(len | c);
            // Grows the scratch buffer when the full frame (header, payload and checksum byte)
            // would not fit in 256 bytes; the three header bytes are carried over.
            if (cnt + len + 1 > tmpBuffer.Length)
            {
                byte[] frameBuffer = new byte[cnt + len + 1];
                Array.Copy(tmpBuffer, 0, frameBuffer, 0, cnt);
                tmpBuffer = frameBuffer;
            }
            // A zero length skips the payload read and goes straight to the checksum byte, giving
            // a four-byte frame.
            if (len > 0)
            {
                buffer = new byte[(int)len];
                // GetDataByteArray waits until len bytes are buffered and replaces data with an
                // array of exactly that size.
                GetDataByteArray(ref data, len);
                Array.Copy(data, 0, tmpBuffer, cnt, (int)len);
                cnt = cnt + len;
                foreach (byte tmp in buffer)
                {
                    checksum ^= tmp;
                }
            }
            else
            {
                buffer = null;
            }
            // The trailing checksum byte is kept in the frame so that VerifyCheckSum can XOR the
            // whole frame to zero.
            GetDataByte(ref c);
            tmpBuffer[cnt] = c;
            cnt++;

            // The returned frame is exactly cnt bytes long, which is 3 + len + 1, trimmed from the
            // scratch buffer.
            buffer = new byte[cnt];
            Array.Copy(tmpBuffer, 0, buffer, 0, buffer.Length);
        }
        #endregion

        private Jalsavex.IDBlue.Common.Commands.CommandManager ch = null;

        /// <summary>
        /// Reads and decodes one reply. It returns a parsed Response, a Timeout or Error Response,
        /// or null when nothing should be routed. The RX loop calls it under the shared lock, so
        /// the TX loop cannot flush or write between its byte reads.
        /// </summary>
        public Response ProcessResponse()
        {
            // While the bootloader is not Stopped, nothing is parsed. Whatever is pending is
            // read and dropped so the RX loop does not see the same bytes again, and null tells
            // the loop there is nothing to route.
            if (BootLoad != Definitions.BootLoadMode.Stopped)
            {
                int avail;
                byte[] data;

                avail = commInterface.BytesAvailable;

                data = new byte[avail];
                commInterface.Read(data, avail);

                return null;
            }

            byte[] response;

            // read the response into memory

            try
            {
                // A timeout anywhere in the frame yields a Timeout status response, and the bytes
                // already read for that frame are not kept.
                ReadResponse(out response);
            }
            catch (SerialTimeoutException)
            {
                Response resp = new Response();
                resp.Status = CommandStatus.Timeout;
                return resp;
            }

            // If the response was a bootloader NACK, switch the state machine to STATE and report it immediately...
            if (response.Length == 1 && response[0] == Definitions.BL_BOOT_NOTIFY)
            {
                // Entering State makes every later call drop all input until BootLoad is set back
                // to Stopped.
                BootLoad = Definitions.BootLoadMode.State;

                return new Response(CommandStatus.Bootloader, Definitions.CMD.NACK);
            }

            // verify checksum...
            if (!VerifyCheckSum(response))
            {
                // A corrupt frame returns an Error status with no command set, and nothing else
                // from the frame is parsed.
                Response resp = new Response();
                resp.Status = CommandStatus.Error;
                return resp;
            }

            // check for async receipt....
            byte[] asyncResp = Definitions.AsyncResponseBuffer;
            // Only the first min(prefix length, frame length) bytes are compared, so a frame
            // shorter than the async prefix counts as async if it matches the start of the prefix.
            // For example, a 4-byte frame checked against a 6-byte prefix compares bytes 0 to 3
            // only.
            int asyncRespLength = 0;
            bool isAsyncResp = true;

            if (response.Length >= asyncResp.Length)
            {
                asyncRespLength = asyncResp.Length;
            }
            else
            {
                asyncRespLength = response.Length;
            }

            for (int idx = 0; idx < asyncRespLength; idx++)
            {
                if (asyncResp[idx] != response[idx])
                {
                    isAsyncResp = false;
                    break;
                }
            }

            // if async response, read in real response
            if (isAsyncResp)
            {
                // The prefix frame only announces that the next frame is unsolicited. That next
                // frame replaces response and is what gets parsed below.
                try
                {
                    ReadResponse(out response);
                }
                catch (SerialTimeoutException)
                {
                    Response resp = new Response();
                    resp.Status = CommandStatus.Timeout;
                    return resp;
                }
            }

			// parse real response...
            Definitions.CMD rxCmd = (Definitions.CMD)response[0];
			// Stays null for commands with no parser here, and the RX loop then drops the frame.
			Response realResp=null;

            try
            {
                // A handler registered in CommandManager takes precedence over the switch below
                // for the same command code.
                BaseCommand cmd = ch.GetCommandHandler(rxCmd);
                if (cmd != null)
                {
                    realResp = cmd.ProcessResponse(drv.protocol, response);
                }
                else
                {
                    switch (rxCmd)
                    {
                        case Definitions.CMD.WRITE_BLOCK:
                            realResp = ReplyProcessor.WriteBlock(drv.protocol.Protocol, response);
							// An async WRITE_BLOCK that failed is dropped entirely instead of
							// being reported.
							if(isAsyncResp && realResp.Status == CommandStatus.Failed)
							{
								realResp = null;
							}
                            break;
                        case Definitions.CMD.WRITE_BLOCKS:
                            realResp = ReplyProcessor.WriteBlocks(drv.protocol.Protocol, response);
                            break;
                        case Definitions.CMD.SET_MODE:
                            // Every plain set or action reply passes the same 3 to SimpleReply;
                            // LOCK_BLOCK is the one case that passes a value depending on the tag.
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_MODE:
                            realResp = ReplyProcessor.GetMode(response);
                            break;
                        case Definitions.CMD.NACK:
                            realResp = ReplyProcessor.Nack(response);
                            break;
                        case Definitions.CMD.REQ_START:
                            realResp = ReplyProcessor.IndicateReactiveStart(response);
                            break;
                        case Definitions.CMD.REQ_DONE:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);							
                            break;
                        case Definitions.CMD.GET_DEFAULT_CONFIG:
                            realResp = ReplyProcessor.GetConfig(rxCmd, response);
                            break;
                        case Definitions.CMD.GET_STATUS:
                            realResp = ReplyProcessor.GetStatus(response);
                            break;
                        case Definitions.CMD.SET_TIME:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_TIME:
                            realResp = ReplyProcessor.GetTime(response);
                            break;
                        case Definitions.CMD.GET_ENTRY_COUNT:
                            realResp = ReplyProcessor.GetEntryCount(response);
                            break;
                        case Definitions.CMD.GET_ENTRY:
                            realResp = ReplyProcessor.GetEntry(response);
                            break;
                        case Definitions.CMD.CLEAR_ENTRIES:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_BT_INQUIRY_SCAN:
                            realResp = ReplyProcessor.GetInquiryScan(response);
                            break;
                        case Definitions.CMD.SET_BT_INQUIRY_SCAN:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_BT_NAME:
                            realResp = ReplyProcessor.GetName(response);
                            break;
                        case Definitions.CMD.SET_BT_NAME:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_BT_PAGE_SCAN:
                            realResp = ReplyProcessor.GetPageScan(response);
                            break;
                        case Definitions.CMD.SET_BT_PAGE_SCAN:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_BT_PIN:
                            realResp = ReplyProcessor.GetPin(response);
                            break;
                        case Definitions.CMD.SET_BT_PIN:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_BT_SNIFF:
                            realResp = ReplyProcessor.GetSniff(response);
                            break;
                        case Definitions.CMD.SET_BT_SNIFF:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.SET_DEFAULT_CONFIG:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.TURN_OFF_BT:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.POWER_DOWN:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_TAG_INFO:
                            realResp = ReplyProcessor.GetTagInfo(response);
                            break;
                        case Definitions.CMD.SET_RF_PROTOCOL:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_RF_PROTOCOL:
                            realResp = ReplyProcessor.GetProtocol(response);
                            break;
                        case Definitions.CMD.LOCK_BLOCK:
                            // The value grows with the active protocol's tag ID length: an 8-byte
                            // tag ID gives 12.
                            int respLen = drv.protocol.TagIdLength + 4;
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, respLen);
                            break;
                        case Definitions.CMD.GET_DISCONNECTED_MODE:
                            realResp = ReplyProcessor.GetDisconnectedOpMode(response);
                            break;
                        case Definitions.CMD.SET_DISCONNECTED_MODE:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_BUZZER:
                            realResp = ReplyProcessor.GetBuzzer(response);
                            break;
                        case Definitions.CMD.SET_BUZZER:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.SET_SESSION_CONFIG:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        case Definitions.CMD.GET_SESSION_CONFIG:
                            realResp = ReplyProcessor.GetConfig(rxCmd, response);
                            break;
                        // These three codes are recognised but produce no Response, so the RX loop
                        // discards them.
                        case Definitions.CMD.START_BOOTLOAD:
                            break;
                        case Definitions.CMD.TAG_STORE_SYNCH:
                            break;
                        case Definitions.CMD.TAG_STORE_CLEAR:
                            break;
                        case Definitions.CMD.BUTTON:
                            // Button presses are flagged async even without the async prefix, so
                            // they are routed to the event queue instead of the reply buffer.
                            realResp = ReplyProcessor.ButtonPress(response);
                            realResp.isAsync = true;
                            break;
                        case Definitions.CMD.RESET_STATE:
                            realResp = ReplyProcessor.SimpleReply(rxCmd, response, 3);
                            break;
                        // Unknown codes also return null and are dropped.
                        default:
                            realResp = null;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // A parser exception is logged and turned into an Error response for that command,
                // so the RX loop keeps running.
                log.error(e.ToString());
                realResp = new Response(CommandStatus.Error, rxCmd);
            }

            // Let's go ahead and figure out if this was an "Async Command..."

            if (realResp != null)
            {
                // mark it now...
                if (isAsyncResp)
                {
                    // Marking here covers every parsed reply that arrived behind the async prefix,
                    // whichever parser built it.
                    realResp.isAsync = true;
                }
            }

            return realResp;
        }
    
        /// <summary>
        /// Writes the bytes exactly as given; the TX loop flushes the port and holds the shared
        /// lock around this call.
        /// </summary>
        public void SendCommand(byte[] cmd)
        {
            commInterface.Write(cmd);
        }

        #region GetDataByteArray
        /// <summary>
        /// Polls for a single byte up to timeOutCount times, with timeOutDelay ms between empty
        /// reads, which is about one second with the defaults, then logs and throws
        /// SerialTimeoutException. A byte that is already available returns on the first pass with
        /// no sleep.
        /// </summary>
        private void GetDataByte(ref byte b)
        {
            int read = 0;
            byte[] buf = new byte[1];

            for (int i = 0; i < timeOutCount; i++)
            {
                read = commInterface.Read(buf, 1);

                if (read > 0)
                {
                    b = buf[0];
                    return;
                }

                Thread.Sleep(timeOutDelay);
            }

            log.warn("CommManager::GetDataByteArray timed out");
            throw new SerialTimeoutException();
        }

        /// <summary>
        /// Waits until at least size bytes are buffered, checking every timeOutDelay ms and
        /// throwing SerialTimeoutException after timeOutCount waits, then takes the bytes in one
        /// Read call. b is replaced with a new array of length size, and a Read that returns
        /// nothing also throws as a timeout.
        /// </summary>
        public void GetDataByteArray(ref byte[] b, int size)
        {
            int wait = 0;
            int read = 0;
            int index = 0;
            byte[] res = new byte[size];
            byte[] tmp = new byte[size];

            // wait until there are enough bytes to read - might not come in bulk...
            while (commInterface.BytesAvailable < size)
            {
                Thread.Sleep(timeOutDelay);

                wait++;
                if (wait == timeOutCount)
                {
                    throw new SerialTimeoutException();
                }
            }

            // read...
            read = commInterface.Read(tmp, size);

            // make sure what we read matches requirements...
            if (read > 0)
            {
                wait = 0;
                Array.Copy(tmp, 0, res, Convert.ToInt32(index), Convert.ToInt32(read));
                index += read;
            }
            else
            {
                log.warn("CommManager::GetDataByteArray timed out");
                throw new SerialTimeoutException();
            }
            b = res;
        }
        #endregion

        #region Swap
        /// <summary>
        /// Returns a new array with the bytes in reverse order and leaves the input untouched;
        /// [0x12, 0x34, 0x56] becomes [0x56, 0x34, 0x12]. An empty input gives an empty result.
        /// </summary>
        public static byte[] SwapBytesInBuffer(byte[] buffer)
        {
            byte[] result = new byte[buffer.Length];
            for (int i = 0; i < buffer.Length; i++)
            {
                result[i] = buffer[buffer.Length - i - 1];
            }
            return result;
        }

        #endregion
        #region CheckSum
        /// <summary>
        /// A frame is valid when the XOR of all its bytes, checksum included, is zero. For example,
        /// the payload 0x10 0x00 0x02 0xAA 0xBB needs checksum 0x10^0x02^0xAA^0xBB = 0x03, and the
        /// full six bytes then XOR to 0. An empty array also passes.
        /// </summary>
        public static bool VerifyCheckSum(byte[] buf)
        {
            byte chksum = 0;

            foreach (byte b in buf)
            {
                chksum ^= b;
            }

            if (chksum != 0)
            {
                return false;
            }

            return true;
        }

        #endregion
        #region Threads

        #region SerialThreadTX
        /// <summary>
        /// Loops until the ThreadManager stop flag is set. Each pass pops at most one command and
        /// clears pending replies. Under the shared lock it then flushes the port and writes the
        /// command, and finally it sets CommandSent. In bootload mode it sends nothing and only
        /// raises BootLoadModeEntered once.
        /// </summary>
        public void SerialThreadTX()
        {
            log.debug("SerialThreadTX: START");

            Command cmd = null;

            while (!_tm.StopThread)
            {
                if (!BootLoadMode)
                {
                    // get command if any available
                    cmd = sCommandBuf.PopCmd();

                    // post command if one available
                    if (cmd != null)
                    {
                        // wipe out the reply thread and sync it up...
                        sCommandBuf.FlushReply();

                        // The flush and the write share the lock with the RX loop's reads, so the
                        // port is not flushed while a frame is half read.
                        lock (baracodaLibLock)
                        {
                            commInterface.Flush();

                            SendCommand(cmd.Data);
                        }

                        // Raised only after the write has returned and the lock has been released.
                        sCommandBuf.CommandSent = true;
                    }

                    Thread.Sleep(1);
                }
                else if (!BootLoadModeEntered)
                {
                    BootLoadModeEntered = true;
                }
            }
            // Reports to the ThreadManager that this loop has exited; the RX loop does the same.
            _tm.RegisterStop();
        }
        #endregion

        #region SerialThreadRX
        /// <summary>
        /// Loops until the stop flag is set. Each pass checks for input under the shared lock, and
        /// when bytes are waiting it reads and decodes one frame under the same lock. Non-async
        /// replies go to the command buffer and async ones are turned into events, but both are
        /// dropped while drv.ReaderActivated is false. In bootload mode it reads nothing and only
        /// raises BootLoadModeEntered once.
        /// </summary>
        public void SerialThreadRX()
        {
            int bytesAvail = 0;

            while (!_tm.StopThread)
            {
                if (!BootLoadMode)
                {
                    lock (baracodaLibLock)
                    {
                        bytesAvail = commInterface.BytesAvailable;
                    }

                    if (bytesAvail > 0)
                    {
                        Response response = null;

                        lock (baracodaLibLock)
                        {
                            response = ProcessResponse();
                        }

                        if (response == null)
                        {
                            // Null comes from bootloader mode and from dropped or unknown frames;
                            // continue skips the sleep and polls again at once.
                            continue;
                        }

                        if (drv.ReaderActivated)
                        {
                            if (response.isAsync)
                            {
                                bool readValidatio;
                                AsyncEventInfo evt = null;
                                // Only TAG_ID, READ_BLOCK, WRITE_BLOCK, BUTTON and READ_BLOCKS
                                // produce events; any other async command leaves evt null and is
                                // discarded.
                                switch (response.Command)
                                {
                                    case Definitions.CMD.TAG_ID:
                                        evt = new AsyncEventInfo(AsyncEventType.Select, ((ByteArrayResponse)response).data, null);
                                        break;
                                    case Definitions.CMD.READ_BLOCK:
                                        evt = new AsyncEventInfo(AsyncEventType.Read, ((ReadBlockResponse)response).tagId, ((ReadBlockResponse)response).data.Data);
                                        break;
                                    case Definitions.CMD.WRITE_BLOCK:
                                        evt = new AsyncEventInfo(AsyncEventType.Wrote, ((ByteArrayResponse)response).data, null);
                                        break;
                                    case Definitions.CMD.BUTTON:
                                        // A button event carries an empty tag ID and no data.
                                        evt = new AsyncEventInfo(AsyncEventType.Button, "", null);
                                        break;
                                    case Definitions.CMD.READ_BLOCKS:
                                        ReadBlocksResponse readBlocksResp = response as ReadBlocksResponse;

                                        // put the data into one fat buffer...
                                        // we must join the partial messages together... since we don't have one for a whole block...
                                        // NOTE we must make sure all the blocks are "there" before we process the list.. .
                                        byte[] readBlocksData = null;
                                        if (readBlocksResp.dataList.Count > 0)
                                        {
                                            // A single missing block, or a block without data,
                                            // drops the whole event, so partial data is never
                                            // reported.
                                            readValidatio = true;
                                            foreach (Block blk in readBlocksResp.dataList)
                                            {
                                                if (blk == null || blk.Data == null)
                                                {
                                                    readValidatio = false;
                                                    break;
                                                }
                                            }

                                            if (!readValidatio)
                                            {
                                                // not enough data
                                                evt = null;
                                            }
                                            else
                                            {
                                                // all messages arrived - send that updated set of bytes to the readblocks command..
                                                // we want to cocatenate them so the blocks are concatenated in the right order...
                                                int blockLen = (readBlocksResp.dataList[0] as Block).Data.Length;
                                                // Every block is assumed to be as long as the first;
                                                // four 4-byte blocks give a 16-byte buffer filled at
                                                // offsets 0, 4, 8 and 12.
                                                readBlocksData = new byte[readBlocksResp.dataList.Count * blockLen];
                                                int cpyIdx = 0;
                                                foreach (Block blk in readBlocksResp.dataList)
                                                {
                                                    Array.Copy(blk.Data, 0, readBlocksData, cpyIdx, blockLen);
                                                    cpyIdx += blockLen;
                                                }

                                                evt = new AsyncEventInfo(AsyncEventType.ReadBlocks, ((ReadBlocksResponse)response).tagId, readBlocksData);
                                            }
                                        }
                                        else
                                        {
                                            // An empty block list produces no event.
                                            evt = null;
                                        }

                                        break;
                                }

                                if (evt != null)
                                {
                                    eventQueue.Push(evt);
                                }
                            }
                            else
                            {
                                // Non-async replies, including Timeout and Error responses, are
                                // pushed to whichever caller waits on the command buffer.
                                sCommandBuf.PushReply(response);
                            }
                        }
                    }

                    // A one-millisecond pause follows each pass, whether or not input was present;
                    // only the continue above skips it.
                    Thread.Sleep(1);
                }
                else if(!BootLoadModeEntered)
                {
                    BootLoadModeEntered=true;
                }
            }

            // Reports this loop's exit to the ThreadManager.
            _tm.RegisterStop();
        }
        #endregion
        #endregion
    }
}
#endregion
