/*
 * Turns raw reply frames from the reader into typed Response objects, with one static parser per
 * kind of reply, each taking the whole frame. Frames are read as three header bytes, a payload
 * starting at index 3 and one trailing byte, and multi-byte integers are read high byte first. Tag
 * identifiers are reversed with SwapBytesInBuffer before they are stored, and timestamps that
 * cannot form a valid DateTime become DateTime.MinValue. No parser checks the frame length up
 * front, so a short buffer raises an index or size exception, except where GetConfig tests the
 * length and GetStatus catches a short firmware field.
 */
using System;
using System.Text;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common;
using System.Diagnostics;
using Jalsavex.IDBlue.Common.Commands;

namespace Jalsavex.IDBlue.Lowlevel
{
    /// <summary>
    /// Handles all the results from commands, and returns results
    /// </summary>
    internal class ReplyProcessor
    {
        /// <summary>
        /// The payload starts right after the three header bytes, so dataIndex must stay equal to
        /// headerBytes for GetPayload and GetStatus to line up.
        /// </summary>
        private const int dataIndex = 3;
        private const int headerBytes = 3;
        private const int footerBytes = 1;
        private const int blockSize = 4;

        /// <summary>
        /// The private constructor keeps the class from being created; every parser is static.
        /// </summary>
        private ReplyProcessor() { }

        /// <summary>
        /// Process the result from WriteBlock
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response WriteBlock(RFIDProtocol protocol, byte[] buffer)
        {
            // The tag id length depends on the RF protocol, so the positions of the later fields
            // move with it.
            int size = Protocols.IRfidProtocol.GetProtocolByType(protocol).TagIdLength;
            byte[] tag = new byte[size];
            Array.Copy(buffer, 3, tag, 0, size);
            tag = SwapBytesInBuffer(tag);
            // The result byte sits one byte past the end of the tag id; for an 8-byte id it is
            // buffer[12].
            byte result = buffer[3 + size + 1];
            CommandStatus status = CommandStatus.Failed;
            // Only a result byte of exactly 1 counts as success; any other value is reported as
            // Failed.
            if (result == 1)
            {
                status = CommandStatus.Ok;
            }
            else
            {
                status = CommandStatus.Failed;
            }
            ByteArrayResponse rp = new ByteArrayResponse(buffer, status, Definitions.CMD.WRITE_BLOCK);
            // The response carries the reversed tag id, not the block data.
            rp.data = tag;
            return rp;
        }

        /// <summary>
        /// Process the result from WriteBlocks()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response WriteBlocks(RFIDProtocol protocol, byte[] buffer)
        {
            int size = Protocols.IRfidProtocol.GetProtocolByType(protocol).TagIdLength;
            byte[] tag = new byte[size];
            Array.Copy(buffer, 3, tag, 0, size);
            tag = SwapBytesInBuffer(tag);
            byte[] result = new byte[1];
            // Here the result byte is two bytes past the tag id; for an 8-byte id it is
            // buffer[13].
            Array.Copy(buffer, 3 + size + 2, result, 0, 1);
            CommandStatus status = CommandStatus.Failed;
            if (result[0] == 1)
            {
                status = CommandStatus.Ok;
            }
            else
            {
                status = CommandStatus.Failed;
            }
            ByteArrayResponse rp = new ByteArrayResponse(buffer, status, Definitions.CMD.WRITE_BLOCKS);
            rp.data = tag;
            return rp;
        }

        /// <summary>
        /// Process the result from GetMode()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetMode(byte[] buffer)
        {
            ConnectedOpModeResponse rp = new ConnectedOpModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_MODE);
            // The mode byte is the first payload byte.
            byte mode = buffer[3];
            rp.opMode = Definitions.LookupConnectedOpMode(mode);
            return rp;
        }       

        /// <summary>
        /// Process the result from Nack()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response Nack(byte[] buffer)
        {
            // A NACK always yields a Failed response, and the frame is not parsed further.
            Response rp = new Response(buffer, CommandStatus.Failed, Definitions.CMD.NACK);
            return rp;
        }

        /// <summary>
        /// Process the result from IndicateReactiveStart()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response IndicateReactiveStart(byte[] buffer)
        {
            // This reply carries nothing to decode, so the frame is wrapped as an Ok response.
            Response rp = new Response(buffer, CommandStatus.Ok, Definitions.CMD.REQ_START);
            return rp;
        }

        /// <summary>
        /// Process the result from ButtonPress()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response ButtonPress(byte[] buffer)
        {
            Response rp = new Response(buffer, CommandStatus.Ok, Definitions.CMD.BUTTON);
            return rp;
        }

        /// <summary>
        /// Process the result from the GetConfig()
        /// </summary>
        /// <param name="commandIdent"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetConfig(Definitions.CMD commandIdent, byte[] buffer)
        {
            // First index; low power mode config
            int lp = Convert.ToInt32(buffer[3]);
            // Second index; powernode config
            int pn = Convert.ToInt32(buffer[4]);
            // Third index; operating mode
            ConnectedOpMode om = Definitions.LookupConnectedOpMode(buffer[5]);
            // Older or shorter frames may omit the trailing fields, so each optional field has a
            // default that is kept unless the frame is long enough to hold it.
            DisconnectedOpMode doMode = DisconnectedOpMode.TAG_VERIFY;
            if (buffer.Length > 6)
            {
                doMode = Definitions.LookupDisConnectedOpMode(buffer[6]);
            }

            RFIDProtocol protocol = RFIDProtocol.ISO15693;
            bool maintain = true;
            // The protocol and the maintain flag are read together and need at least 9 bytes; a
            // 7-byte frame keeps ISO15693 and maintain = true but still reads the disconnected
            // mode from buffer[6].
            if (buffer.Length > 8)
            {
                protocol = Protocols.IRfidProtocol.GetProtocolByCode(buffer[7]);
                // Any nonzero byte means maintain is on.
                if (buffer[8] == 0)
                {
                    maintain = false;
                }
                else
                {
                    maintain = true;
                }
            }

            int lightCommand = 0;
            // The light setting needs at least 10 bytes; otherwise it stays 0.
            if (buffer.Length > 9)
            {
                lightCommand = buffer[9];
            }

            ConfigurationResponse rp = new ConfigurationResponse(buffer, CommandStatus.Ok, commandIdent);
            rp.conf = new Configuration(lp, pn, om, doMode, protocol, maintain, lightCommand);
            return rp;
        }

        /// <summary>
        /// Process the result from the GetOperatingMode()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetOperatingMode(byte[] buffer)
        {
            int m = Convert.ToInt32(buffer[3]);
            ConnectedOpMode mode = Definitions.LookupConnectedOpMode(m);
            ConnectedOpModeResponse rp = new ConnectedOpModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_MODE);
            rp.opMode = mode;
            return rp;
        }

        /// <summary>
        /// Process the result from GetDisconnectedOpMode()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetDisconnectedOpMode(byte[] buffer)
        {
            int m = Convert.ToInt32(buffer[3]);
            DisconnectedOpMode mode = Definitions.LookupDisConnectedOpMode(m);
            DisconnectedModeResponse rp = new DisconnectedModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_DISCONNECTED_MODE);
            rp.opMode = mode;
            return rp;
        }

        /// <summary>
        /// Process the result of getStatus()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetStatus(byte[] buffer)
        {
            // The payload is the frame minus 3 header bytes and 1 trailing byte, so a 9-byte frame
            // gives 5 payload bytes: battery, hardware, then major, minor and build.
            byte[] payload = new byte[buffer.Length - headerBytes - footerBytes];
            Array.Copy(buffer, dataIndex, payload, 0, buffer.Length - headerBytes - footerBytes);
            StatusResponse rp = new StatusResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_STATUS);
            
            rp.idStatus = new IDBlueStatus();
            // First extract the status structure
            int i = 0;
            // Battery and hardware bytes are read without a guard, so a payload shorter than 2
            // bytes throws here.
            rp.idStatus._BatteryLevel = (int)payload[i++];
            rp.idStatus._HardwareVersion = (int)payload[i++];
            // With an 8-byte frame the payload has only 4 bytes, so payload[4] throws and the
            // firmware version falls back to 0.0.0.
            try
            {
                int major = (int)payload[i + 0];
                int minor = (int)payload[i + 1];
                int build = (int)payload[i + 2];
                rp.idStatus._FirmwareVersion = new Version(major, minor, build);
            }
            catch (IndexOutOfRangeException)
            {
                rp.idStatus._FirmwareVersion = new Version(0, 0, 0);
            }
            i += 3;

            return rp;
        }

        public static Response GetTagInfo(byte[] buffer)
        {
            // The tag id is every payload byte except the last two, so a 10-byte payload gives an
            // 8-byte id.
            byte[] payload = GetPayload(buffer);

            byte[] tagid = new byte[payload.Length - 2];
            Array.Copy(payload, 0, tagid, 0, tagid.Length);
            tagid = SwapBytesInBuffer(tagid);

            TagInformationResponse rp = new TagInformationResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_TAG_INFO);
            rp.tInfo._TagId = tagid;
            // The last two payload bytes hold the bytes per block and the block count, each a
            // single byte.
            rp.tInfo._BytesPerBlock = (int)payload[payload.Length-2];
            rp.tInfo._BlockCount = (int)payload[payload.Length-1];

            return rp;
        }

        /// <summary>
        /// Process the result from GetTime()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetTime(byte[] buffer)
        {
            // The six time bytes are copied from the start of the payload.
            byte[] b = new byte[6];
            Array.Copy(buffer, dataIndex, b, 0, 6);
            DateTimeResponse rp = new DateTimeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_TIME);

            // Entry structure bytes: YY-MM-DD-HH-MM-SS
            byte[] timeBuf = b;
            int dtYear = (int)timeBuf[0];
            int dtMonth = (int)timeBuf[1];
            int dtDate = (int)timeBuf[2];
            int dtHour = (int)timeBuf[3];
            int dtMinute = (int)timeBuf[4];
            int dtSecond = (int)timeBuf[5];
            try
            {
                // The year byte is an offset from 2000. A field out of range, such as month 0 or
                // day 31 in a 30-day month, makes the constructor throw, and the catches below
                // turn that into DateTime.MinValue.
                rp.dt = new DateTime(dtYear + 2000, dtMonth, dtDate, dtHour, dtMinute, dtSecond);
            }
            catch (ArgumentOutOfRangeException)
            {
                rp.dt = DateTime.MinValue;
            }
            catch (ArgumentException)
            {
                rp.dt = DateTime.MinValue;
            }

            return rp;
        }

        /// <summary>
        /// Process the result from GetEntryCount()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetEntryCount(byte[] buffer)
        {
            byte[] count = new byte[2];
            Array.Copy(buffer, dataIndex, count, 0, count.Length);
            IntegerResponse rp = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_ENTRY_COUNT);
            // The count is a big-endian 16-bit value: bytes 0x01, 0x2C give 256 + 44 = 300.
            int first = ((int)count[0]) << 8;
            int second = (int)count[1];
            rp.number = first | second;
            return rp;
        }

        /// <summary>
        /// Process the result from GetEntry()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetEntry(byte[] buffer)
        {
            // The entry array has seven slots: six time bytes plus one extra byte taken from
            // buffer[17].
            byte[] entry = new byte[7];
            byte[] tag = new byte[8];
            // The frame layout is time at bytes 3 to 8, the 8-byte tag id at 9 to 16, and one
            // trailing data byte at 17.
            Array.Copy(buffer, dataIndex, entry, 0, 6);
            Array.Copy(buffer, 9, tag, 0, 8);

            // This byte is copied into the last slot of entry and later handed to the Tag as a
            // one-byte array.
            entry[entry.Length - 1] = buffer[17];
            tag = SwapBytesInBuffer(tag);

            // Entry structure bytes: YY-MM-DD-HH-MM-SS
            int year = entry[0];
            int month = entry[1];
            int day = entry[2];
            int hour = entry[3];
            int minute = entry[4];
            int second = entry[5];

            // Timestamp for tagread
            DateTime dt = DateTime.MinValue;
            // An invalid timestamp is stored as DateTime.MinValue rather than failing the whole
            // entry.
            try
            {
                dt = new DateTime(year + 2000, month, day, hour, minute, second);
            }
            catch (ArgumentOutOfRangeException)
            {
                dt = DateTime.MinValue;
            }
            catch (ArgumentException)
            {
                dt = DateTime.MinValue;
            }

            EntryResponse rp = new EntryResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_ENTRY);
            // Each GET_ENTRY reply holds exactly one tag, so the list always has one element.
            rp.entryList = new Tag[1];
            byte[] pn = new byte[1];
            pn[0] = entry[entry.Length - 1];
            rp.entryList[0] = new Tag(tag, dt, pn);
            return rp;
        }

        /// <summary>
        /// Process result from GetName()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetName(byte[] buffer)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            // Byte 2 of the frame gives the string length, and the ASCII text starts at byte 3; a
            // length byte of 4 reads bytes 3 to 6.
            int size = (int)buffer[2];
            string devName = enc.GetString(buffer, 3, size);
            StringResponse rp = new StringResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_NAME);
            rp.str = devName;
            return rp;
        }

        /// <summary>
        /// Process result from GetPin()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetPin(byte[] buffer)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            // Same layout as GetName: length at byte 2, ASCII text from byte 3.
            int size = (int)buffer[2];
            string devPin = enc.GetString(buffer, 3, size);
            StringResponse rp = new StringResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_PIN);
            rp.str = devPin;
            return rp;
        }

        /// <summary>
        /// Process result from GetSniff()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetSniff(byte[] buffer)
        {
            byte[] var = new byte[4];
            // Four payload bytes form two big-endian 16-bit values.
            Array.Copy(buffer, 3, var, 0, var.Length);
            SniffResponse rp = new SniffResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_SNIFF);
            // For example, bytes 0x00 0x10 0x01 0x00 give min 16 and max 256.
            rp.min = var[0] << 8 | var[1];
            rp.max = var[2] << 8 | var[3];
            return rp;
        }

        /// <summary>
        /// Process result from GetPageScan()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetPageScan(byte[] buffer)
        {
            byte[] var = new byte[4];
            Array.Copy(buffer, 3, var, 0, var.Length);
            PageScanResponse rp = new PageScanResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_PAGE_SCAN);
            // Interval comes from the first pair and window from the second, each read high byte
            // first.
            rp.interval = var[0] << 8 | var[1];
            rp.window = var[2] << 8 | var[3];
            return rp;
        }

        /// <summary>
        /// Process result from GetInquiryScan()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetInquiryScan(byte[] buffer)
        {
            byte[] var = new byte[4];
            Array.Copy(buffer, 3, var, 0, var.Length);
            InquiryScanResponse rp = new InquiryScanResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_INQUIRY_SCAN);
            // Same two-pair layout as GetPageScan: interval first, then window.
            rp.interval = var[0] << 8 | var[1];
            rp.window = var[2] << 8 | var[3];
            return rp;
        }

        /// <summary>
        /// Process result from simple-result commands, like SetTime()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response SimpleReply(Definitions.CMD commandId, byte[] buffer, int statusIndex)
        {
            CommandStatus result = CommandStatus.Failed;
            // Callers pass the index of the status byte because it differs between replies. Only 1
            // means success, and anything else is Failed.
            if (buffer[statusIndex] == (byte)1)
            {
                result = CommandStatus.Ok;
            }
            else
            {
                result = CommandStatus.Failed;
            }
            Response rp = new Response(buffer, result, commandId);
            return rp;
        }

        public static Response GetProtocol(byte[] buffer)
        {
            ProtocolResponse rp = new ProtocolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_RF_PROTOCOL);
            // The protocol code is the first payload byte and is mapped through the protocol
            // lookup.
            rp.protocol = Protocols.IRfidProtocol.GetProtocolByCode(buffer[3]);
            return rp;
        }

        public static Response GetBuzzer(byte[] buffer)
        {   
            BoolResponse rp = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BUZZER);
            // 0 means buzzer off, as SetBuzzer sends it.
            if (buffer[3] == 0)
            {
                rp.data = false;
            }
            else
            {   
                // Any nonzero byte reads as buzzer on.
                rp.data = true;
            }
            return rp;
        }

        public static Response GetProperty(byte[] buffer)
        {
            // The reply is wrapped unparsed and marked Ok whatever it contains; interpreting the
            // value is left to the caller.
            Response rp = new Response(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
            return rp;
        }
        
        public static Response SetProperty(byte[] buffer)
        {
            // The set-property status byte is at index 2, inside the header area, not at the
            // payload start.
            return SimpleReply(Definitions.CMD.SET_PROPERTY, buffer, 2);
        }

        // Helpers
        private static byte[] SwapBytesInBuffer(byte[] buffer)
        {
            // Builds a new reversed copy and leaves the input untouched: {1, 2, 3} becomes {3, 2,
            // 1}.
            byte[] rl = new byte[buffer.Length];
            for (int i = 0; i < buffer.Length; ++i)
            {
                rl[i] = buffer[buffer.Length - i - 1];
            }
            return rl;
        }

        private static byte[] GetPayload(byte[] buffer)
        {
            // A frame shorter than 4 bytes gives a negative length here, and the allocation
            // throws.
            byte[] payload = new byte[buffer.Length - headerBytes - footerBytes];
            Array.Copy(buffer, dataIndex, payload, 0, payload.Length);
            return payload;
        }
    }
}
