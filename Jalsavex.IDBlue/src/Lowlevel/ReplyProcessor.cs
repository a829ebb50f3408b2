using System;
using System.Text;

using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Lowlevel
{
    /// <summary>
    /// Parses device replies into typed responses; payload starts at index 3 and the last byte is
    /// the checksum.
    /// </summary>
    class ReplyProcessor
    {
        const int dataIndex = 3;

        const Int32 headerBytes = 3;
        const Int32 footerBytes = 1;

        const Int32 blockSize = 4;

        private ReplyProcessor() { }

        /// <summary>
        /// Process the result from GetTime()
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static Response GetTime(byte[] buffer)
        {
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
                // The year is sent as two digits counted from 2000, so 24 becomes 2024.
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
        /// Handles a write block response from device.
        /// </summary>
        public static Response WriteBlock(RFIDProtocol protocol, byte[] buffer)
        {
            Int32 tagIdLen = Common.Protocols.IRfidProtocol.GetProtocolByType(protocol).TagIdLength;
            byte[] data = new byte[tagIdLen];
            // Reply echoes the tag id reversed, so it is swapped back to the caller's order.
            Array.Copy(buffer, dataIndex, data, 0, tagIdLen);
            data = SwapBytesInBuffer(data);

            // Status sits one byte past the tag id, after the echoed block index.
            byte b = buffer[dataIndex + tagIdLen + 1];

            CommandStatus status = CommandStatus.Failed;

            if (b == 1)
                status = CommandStatus.Ok;
            else
                status = CommandStatus.Failed;

            ByteArrayResponse r = new ByteArrayResponse(buffer, status, Definitions.CMD.WRITE_BLOCK);
            r.data = data;

            return r;
        }

        public static Response WriteBlocks(RFIDProtocol protocol, byte[] buffer)
        {
            Int32 tagIdLen = Common.Protocols.IRfidProtocol.GetProtocolByType(protocol).TagIdLength;
            byte[] data = new byte[tagIdLen];
            Array.Copy(buffer, dataIndex, data, 0, tagIdLen);
            data = SwapBytesInBuffer(data);
            byte[] status = new byte[1];

            // Status sits two bytes past the tag id, after the echoed index and count.
            Array.Copy(buffer, dataIndex + tagIdLen + 2, status, 0, 1);
            CommandStatus totalStatus = CommandStatus.Failed;

            if (status[0] == 1)
                totalStatus = CommandStatus.Ok;
            else
                totalStatus = CommandStatus.Failed;

            ByteArrayResponse r = new ByteArrayResponse(buffer, totalStatus, Definitions.CMD.WRITE_BLOCKS);
            r.data = data;

            return r;
        }

        public static Response GetMode(byte[] buffer)
        {
            ConnectedOpModeResponse opMode = new ConnectedOpModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_MODE);
            byte b = buffer[dataIndex];
            opMode.opMode = Definitions.LookupConnectedOpMode(b);

            return opMode;
        }

        public static Response Nack(byte[] buffer)
        {
            Response rep = new Response(buffer, CommandStatus.Failed, Definitions.CMD.NACK);

            return rep;
        }

        public static Response IndicateReactiveStart(byte[] buffer)
        {
            Response rep = new Response(buffer, CommandStatus.Ok, Definitions.CMD.REQ_START);

            return rep;
        }


        public static Response ButtonPress(byte[] buffer)
        {
            Response rep = new Response(buffer, CommandStatus.Ok, Definitions.CMD.BUTTON);

            return rep;
        }


        public static Response GetConfig(Definitions.CMD commandIdent, byte[] buffer)
        {
            Int32 devTO = buffer[dataIndex];
            Int32 operTO = (byte)buffer[4];
            ConnectedOpMode cMode = Definitions.LookupConnectedOpMode(buffer[5]);
            // Short replies from older firmware fall back to these defaults for missing fields.
            DisconnectedOpMode dMode = DisconnectedOpMode.TAG_VERIFY;

            if (buffer.Length > 6)
                dMode = Definitions.LookupDisConnectedOpMode(buffer[6]);

            RFIDProtocol protocol = RFIDProtocol.ISO15693;
            // Protocol needs index 7 but is checked with > 8, so a 9-byte reply keeps the default
            // protocol.
            if (buffer.Length > 8)
                protocol = Common.Protocols.IRfidProtocol.GetProtocolByCode(buffer[7]);

            bool buzzerEnabled = true;

            if (buffer.Length > 8)
            {
                if (buffer[8] == 0x00)
                    buzzerEnabled = false;
                else
                    buzzerEnabled = true;
            }

            Int32 btTimeout = 0;

            if (buffer.Length > 9)
                btTimeout = (byte)buffer[9];



            ConfigurationResponse respObj = new ConfigurationResponse(buffer, CommandStatus.Ok, commandIdent);
            respObj.conf = new Configuration(devTO, operTO, cMode, dMode, protocol, buzzerEnabled,btTimeout);

            return respObj;
        }

        public static Response GetOperatingMode(byte[] buffer)
        {
            int i = buffer[dataIndex];
            ConnectedOpMode mode = Definitions.LookupConnectedOpMode(i);
            ConnectedOpModeResponse r = new ConnectedOpModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_MODE);
            r.opMode = mode;

            return r;
        }

        public static Response GetDisconnectedOpMode(byte[] buffer)
        {
            Int32 dMode = buffer[dataIndex];

            DisconnectedOpMode opMode = Definitions.LookupDisConnectedOpMode(dMode);

            DisconnectedModeResponse r = new DisconnectedModeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_DISCONNECTED_MODE);
            r.opMode = opMode;

            return r;

        }

        public static Response GetStatus(byte[] buffer)
        {
            // Strips the 3-byte header and checksum.
            byte[] data = new byte[buffer.Length - headerBytes - footerBytes];
            Array.Copy(buffer, dataIndex, data, 0, buffer.Length - headerBytes - footerBytes);
            StatusResponse r = new StatusResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_STATUS);
            r.idStatus = new IDBlueStatus();

            Int32 offset = 0;
            r.idStatus._BatteryLevel = data[offset++];
            r.idStatus._HardwareVersion = data[offset++];
            
            // Version rejects negative parts; byte values cannot be negative, so the fallback is
            // zero.
            try
            {
                // A reply shorter than five payload bytes throws IndexOutOfRangeException here,
                // which is not caught.
                byte maj = data[offset + 0], min = data[offset + 1], sub = data[offset + 2];
                r.idStatus._FirmwareVersion = new Version(maj, min, sub);
            }
            catch (ArgumentOutOfRangeException)
            {
                r.idStatus._FirmwareVersion = new Version(0, 0, 0);
            }
            offset += 3;

            return r;
        }

        public static Response GetTagInfo(byte[] buffer)
        {
            byte[] payload = GetPayload(buffer);

            // Payload is the tag UID followed by bytes-per-block and block count, so it must hold
            // at least 2 bytes.
            byte[] tagUID = new byte[payload.Length - 2];
            Array.Copy(payload, 0, tagUID, 0, tagUID.Length);
            tagUID = SwapBytesInBuffer(tagUID);

            TagInformationResponse respObj = new TagInformationResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_TAG_INFO);
            respObj.tInfo._TagId = tagUID;
            respObj.tInfo._BytesPerBlock = payload[payload.Length - 2];
            respObj.tInfo._BlockCount = payload[payload.Length - 1];

            return respObj;
        }

        public static Response GetEntryCount(byte[] buffer)
        {
            byte[] len = new byte[2];
            Array.Copy(buffer, dataIndex, len, 0, 2);
            IntegerResponse r = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_ENTRY_COUNT);
            // Big-endian count, e.g. 0x01 0x2C gives 300.
            Int32 aValue = ((Int32)len[0] << 8);
            Int32 bValue = ((Int32)len[1]);
            r.number = aValue | bValue;

            return r;
        }

        /// <summary>
        /// Fixed layout: six date bytes at 3-8, eight UID bytes at 9-16, reader byte at 17.
        /// </summary>
        public static Response GetEntry(byte[] buffer)
        {
            byte[] data = new byte[7];
            byte[] uid = new byte[8];
            Array.Copy(buffer, dataIndex, data, 0, 6);
            Array.Copy(buffer, 9, uid, 0, 8);
            // Copy the reader information.
            data[data.Length - 1] = buffer[17];
            uid = SwapBytesInBuffer(uid);

            int year = data[0];
            int mon = data[1];
            int day = data[2];
            int hour = data[3];
            int min = data[4];
            int sec = data[5];

            DateTime tstamp = DateTime.MinValue;

            try
            {
                // Year byte is an offset from 2000; an invalid date gives DateTime.MinValue.
                tstamp = new DateTime(year +  2000, mon, day, hour, min, sec);
            }
            catch (ArgumentOutOfRangeException)
            {
                tstamp = DateTime.MinValue;
            }
            catch (ArgumentException)
            {
                tstamp = DateTime.MinValue;
            }

            EntryResponse r = new EntryResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_ENTRY);

            r.entryList = new Tag[1];
            r.entryList[0] = new Tag(uid, tstamp, new byte[] { data[6] });

            return r;
        }

        public static Response GetName(byte[] buffer)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            // Only the low length byte is read, so strings over 255 bytes are cut off.
            int lenByte = buffer[2];
            string name = enc.GetString(buffer, dataIndex, lenByte);

            StringResponse r = new StringResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_NAME);
            r.str = name;

            return r;
        }


        public static Response GetPin(byte[] buffer)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            int lenByte = buffer[2];
            string pin = enc.GetString(buffer, dataIndex, lenByte);

            StringResponse r = new StringResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_PIN);
            r.str = pin;

            return r;
        }

        public static Response GetSniff(byte[] buffer)
        {
            byte[] data = new byte[4];
            Array.Copy(buffer, dataIndex, data, 0, 4);

            SniffResponse r = new SniffResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_SNIFF);

            r.min = (data[0] << 8) | data[1];
            r.max = (data[2] << 8) | data[3];

            return r;
        }

        public static Response GetPageScan(byte[] buffer)
        {
            byte[] data = new byte[4];
            Array.Copy(buffer, dataIndex, data, 0, 4);

            PageScanResponse r = new PageScanResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_PAGE_SCAN);

            r.interval = (data[0] << 8) | data[1];
            r.window = (data[2] << 8) | data[3];

            return r;
        }


        public static Response GetInquiryScan(byte[] buffer)
        {
            byte[] data = new byte[4];
            Array.Copy(buffer, dataIndex, data, 0, 4);

            InquiryScanResponse r = new InquiryScanResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BT_INQUIRY_SCAN);

            r.interval = (data[0] << 8) | data[1];
            r.window = (data[2] << 8) | data[3];

            return r;
        }

        public static Response SimpleReply(Definitions.CMD commandId, byte[] buffer, int statusIndex)
        {
            CommandStatus status = CommandStatus.Failed;
            if (buffer[statusIndex] == 1)
                status = CommandStatus.Ok;
            else
                status = CommandStatus.Failed;

            Response respObj = new Response(buffer, status, commandId);

            return respObj;
        }

        public static Response GetProtocol(byte[] buffer)
        {
            ProtocolResponse p = new ProtocolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_RF_PROTOCOL);
            p.protocol = Common.Protocols.IRfidProtocol.GetProtocolByCode(buffer[dataIndex]);

            return p;
        }

        public static Response GetBuzzer(byte[] buffer)
        {
            BoolResponse e = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_BUZZER);

            // As in GetConfig and SetBuzzer, zero means disabled.
            if (buffer[dataIndex] == 0x00)
                e.data = false;
            else
                e.data = true;

            return e;
        }

        public static Response GetProperty(byte[] buffer)
        {
            Response resp = new Response(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);

            return resp;
        }

        public static Response SetProperty(byte[] buffer)
        {
            // Status byte is at index 2, the length byte position.
            return SimpleReply(Definitions.CMD.SET_PROPERTY, buffer, 2);
        }

        #region Helpers
        static byte[] SwapBytesInBuffer(byte[] buffer)
        {
            byte[] ret = new byte[buffer.Length];

            for (int i = 0; i < buffer.Length; i++)
                ret[i] = buffer[buffer.Length-i-1];

            return ret;
        }

        static byte[] GetPayload(byte[] buffer)
        {
            byte[] payload = new byte[buffer.Length - headerBytes - footerBytes];
            Array.Copy(buffer, headerBytes, payload, 0, payload.Length);

            return payload;
        }
        #endregion
    }
}
