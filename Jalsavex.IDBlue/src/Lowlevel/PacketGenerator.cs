/*
 * Builds framed command packets as byte arrays for the reader. Every packet shares one frame: byte
 * 0 is the command id, bytes 1–2 a big-endian payload length, then the payload, and a last byte
 * that SetCheckSum fills with the XOR of all earlier bytes. Tag-addressed builders lay the tag ID
 * at byte 3 in reversed byte order through SetCommonComponents, then place the block index, count
 * or data after it and write the length with GetLengthBytes. Most builders that take no tag write
 * a one-byte length into byte 2 and leave byte 1 zero, and each new packet gets its checksum last,
 * after every other byte is set.
 */
using System;
using System.Text;
using System.Collections;

namespace Jalsavex.IDBlue.Lowlevel
{
    class PacketGenerator
    {
        const Int32 TAG_ID = 1;
        const Int32 TAG_ID_LENGTH = 8;

        const Int32 READ_BLOCK = 18;
        const Int32 READ_BLOCKS = 19;
        const Int32 WRITE_BLOCK = 21;
        const Int32 WRITE_BLOCKS = 22;

        const Int32 SET_CONFIG = 38;
        const Int32 GET_CONFIG = 39;

        const Int32 SET_MODE_HEADER = 36;
        const Int32 REQ_START = 128;
        const Int32 REQ_DONE = 136;

        /// <summary>
        /// Frame sizes: three header bytes (id plus two length bytes), one checksum byte, and one
        /// byte each for block index and block count; the length field starts at byte 1.
        /// </summary>
        const Int32 headerBytes = 3;
        const Int32 footerBytes = 1;
        const Int32 blkIdxBytes = 1;
        const Int32 blkCntBytes = 1;
        const Int32 lengthBytes = 2;
        const Int32 lengthIndex = 1;

        /// <summary>
        /// Shared static field that each builder points at a freshly allocated array, fills and
        /// returns, so every call hands back a new array.
        /// </summary>
        static byte[] command = null;

        private PacketGenerator() { }

        /// <summary>
        /// Builds a four-byte packet with no payload: the id, a zero length and the checksum, which
        /// equals the id because the other bytes are zero; an id of 0x10 gives 10 00 00 10.
        /// </summary>
        public static byte[] SimpleCommand(Definitions.CMD commandId)
        {
            command = new byte[4];
            command[0] = (byte)commandId;

            SetCheckSum(ref command);

            return command;
        }

        public static byte[] LockBlock(byte[] tagId, int index)
        {
            // Allocate the buffer and set whatever is common to all commands
            command = new byte[headerBytes + tagId.Length + blkIdxBytes + footerBytes];

            // Set components common to all commands
            SetCommonComponents(command, (byte)Definitions.CMD.LOCK_BLOCK,tagId);

            // The block index goes right after the tag; with an 8-byte tag the buffer is 13 bytes,
            // the index lands at byte 11, the length field holds 9 (tag plus index) and the
            // checksum sits at byte 12.
            command[3 + tagId.Length] = (byte)index;
            Array.Copy(GetLengthBytes(tagId.Length + blkIdxBytes), 0, command, lengthIndex, lengthBytes);
            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Lays out the tag, the block index and the block's data bytes, and the length counts all
        /// three: an 8-byte tag and a 4-byte block give length 13, data starting at byte 12 and a
        /// 17-byte packet.
        /// </summary>
        public static byte[] WriteBlock(byte[] tagId,int index,Block data)
        {
            // Allocate the buffer and set whatever is common to all commands
            command = new byte[headerBytes + tagId.Length + blkIdxBytes + data.Data.Length+ footerBytes];

            // Uses the WRITE_BLOCK constant as the command id; SetCommonComponents also reverses
            // the tag bytes into place at byte 3.
            SetCommonComponents(command, WRITE_BLOCK, tagId);

            // Set write command specific stuff
            command[3 + tagId.Length ] = (byte)index;
            Array.Copy(data.Data,0,command,3+tagId.Length+1,data.Data.Length);
            Array.Copy(GetLengthBytes(tagId.Length +data.Data.Length+ blkIdxBytes), 0, command, lengthIndex, lengthBytes);
            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Sizes the data area as the first block's length times the block count, so every block
        /// must be as long as the first; an empty list makes the indexer throw
        /// ArgumentOutOfRangeException, and a longer later block makes the copy loop throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] WriteBlocks(byte[] tagId, int index, ArrayList blocklist)
        {
            Block b = (Block)blocklist[0];
            Int32 writeDataBytes = (blocklist.Count * b.Data.Length);

            // Allocate the buffer and set whatever is common to all commands
            command = new byte[headerBytes + tagId.Length + blkIdxBytes + blkCntBytes + writeDataBytes + footerBytes];

            // Set components common to all commands
            SetCommonComponents(command, WRITE_BLOCKS, tagId);

            // Set write command specific stuff
            command[3 + tagId.Length] = (byte)index;    // Block address (0-indexed)
            // The count byte follows the index byte, which is why the length field below adds 2
            // for these two bytes.
            command[3 + tagId.Length + blkCntBytes] = (byte)blocklist.Count;    // Number of blocks to write.

            // Set length section
            Array.Copy(GetLengthBytes(tagId.Length + writeDataBytes + 2), 0, command, lengthIndex, lengthBytes);

            // Data starts after the header, tag, index and count: with an 8-byte tag and three
            // 4-byte blocks, data fills bytes 13–24, the length field holds 22 and the 26-byte
            // packet ends with its checksum at byte 25.
            Int32 offset = headerBytes + tagId.Length + blkCntBytes + blkIdxBytes;

            for (Int32 i = 0; i < blocklist.Count; i++)
            {
                // Copies each block's bytes in list order, advancing one running offset across all
                // blocks.
                for (Int32 j = 0;
                     j < ((Block)blocklist[i]).Data.Length;
                     j++)
                {
                    command[offset] = (byte)((Block)blocklist[i]).Data[j];
                    offset++;
                }
            }

            SetCheckSum(ref command);

            return command;
        }



        /// <summary>
        /// Builds the end-of-reactive-operation packet with a one-byte payload that inverts
        /// isError: 1 reports success and 0 reports an error.
        /// </summary>
        public static byte[] IndicateReactiveStop(bool isError)
        {
            byte e = 0;

            if (!isError)
                e = 1;

            command = new byte[5];

            command[0] = REQ_DONE;
            command[2] = 1;
            command[3] = e;	// 0=> error, 1=> okay

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Picks a fixed SET_MODE_HEADER packet for each connected mode; the byte at offset 3
        /// selects the mode, and the block-based modes add the block index at offset 4. Only the
        /// WRITE_BLOCK case reads b, so b may be null for the other modes.
        /// </summary>
        public static byte[] SetOperatingMode(ConnectedOpMode m, Block b, int index)
        {
            switch (m)
            {
                case ConnectedOpMode.REACTIVE:
                    command = new byte[] { SET_MODE_HEADER, 0x00, 0x01, 0x01, 0x00 };
                    SetCheckSum(ref command);
                    break;

                case ConnectedOpMode.TAGID:
                    command = new byte[] { SET_MODE_HEADER, 0x00, 0x01, 0x03, 0x00 };
                    SetCheckSum(ref command);
                    break;

                case ConnectedOpMode.READ_BLOCK:
                    // The last byte is the checksum slot, and index overwrites the zero
                    // placeholder at offset 4 before the checksum is computed.
                    command = new byte[] { SET_MODE_HEADER, 0x00, 0x02, 0x04, 0x00, 0x00 };

                    command[4] = (byte)index;

                    SetCheckSum(ref command);
                    break;

                case ConnectedOpMode.WRITE_BLOCK:
                    if (b == null)
                        throw new ArgumentNullException();

                    // Header, mode byte, index, block data and checksum: a 4-byte block gives a
                    // 10-byte packet whose length field is 6 (mode, index and four data bytes).
                    command = new byte[5 + b.Data.Length + 1];

                    command[0] = SET_MODE_HEADER;

                    Array.Copy(GetLengthBytes(1 + b.Data.Length + 1), 0, command, 1, 2);

                    command[3] = 0x05;
                    command[4] = (byte)index;

                    Array.Copy(b.Data, 0, command, 5, b.Data.Length);
                    SetCheckSum(ref command);
                    break;
            }

            return command;
        }

        /// <summary>
        /// Sends the disconnected mode as the single payload byte, after translating it to its
        /// device code through Definitions.LookupDisConnectedOpMode.
        /// </summary>
        public static byte[] SetDisconnectedOpMode(DisconnectedOpMode mode)
        {
            int dMode = Definitions.LookupDisConnectedOpMode(mode);

            command = new byte[5];

            command[0] = (byte)Definitions.CMD.SET_DISCONNECTED_MODE;

            command[2] = 1;
            command[3] = (byte)dMode;

            SetCheckSum(ref command);

            return command;
        }
        
        /// <summary>
        /// Packs two 16-bit values big-endian into a four-byte payload. The masking keeps each byte
        /// within 0–255, so Convert.ToByte never throws, and any bits above 16 are dropped; a min
        /// of 800 (0x0320) turns bytes 3–4 into 03 20.
        /// </summary>
        public static byte[] SetSniff(Int32 min,Int32 max)
        {
            byte min1 = Convert.ToByte((min >> 8)& 0xff);
            byte min2 = Convert.ToByte(min&0xff);
            byte max1 = Convert.ToByte((max >> 8)&0xff);
            byte max2 = Convert.ToByte(max&0xff);

           command = new byte[8];

            command[0] = (byte)Definitions.CMD.SET_BT_SNIFF;

            command[2] = 4;
            command[3] = min1;
            command[4] = min2;
            command[5] = max1;
            command[6] = max2;

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Same four-byte layout as SetSniff, carrying the interval first and then the window.
        /// </summary>
        public static byte[] SetPageScan(Int32 pageScanInterval,Int32 pageScanWindow)
        {
            byte interval1 = Convert.ToByte((pageScanInterval >> 8)& 0xff);
            byte interval2 = Convert.ToByte(pageScanInterval&0xff);
            byte window1 = Convert.ToByte((pageScanWindow >> 8)&0xff);
            byte window2 = Convert.ToByte(pageScanWindow&0xff);

           command = new byte[8];

            command[0] = (byte)Definitions.CMD.SET_BT_PAGE_SCAN;

            command[2] = 4;
            command[3] = interval1;
            command[4] = interval2;
            command[5] = window1;
            command[6] = window2;

            SetCheckSum(ref command);

            return command;
        } 

        /// <summary>
        /// Same layout again, this time for the inquiry scan interval and window.
        /// </summary>
        public static byte[] SetInquiryScan(Int32 inquiryScanInterval,Int32 inquiryScanWindow)
        {
            byte interval1 = Convert.ToByte((inquiryScanInterval >> 8)& 0xff);
            byte interval2 = Convert.ToByte(inquiryScanInterval&0xff);
            byte window1 = Convert.ToByte((inquiryScanWindow >> 8)&0xff);
            byte window2 = Convert.ToByte(inquiryScanWindow&0xff);

           command = new byte[8];

            command[0] = (byte)Definitions.CMD.SET_BT_INQUIRY_SCAN;

            command[2] = 4;
            command[3] = interval1;
            command[4] = interval2;
            command[5] = window1;
            command[6] = window2;

            SetCheckSum(ref command);

            return command;
        }

        

        /// <summary>
        /// Encodes the name as ASCII, with characters outside ASCII becoming '?', and keeps at most
        /// 24 bytes. A null name makes GetByteCount throw ArgumentNullException, and an empty name
        /// yields a four-byte packet with length zero; the length always fits in byte 2 alone.
        /// </summary>
        public static byte[] StoreName(String name)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            
            byte[] _name = new byte[enc.GetByteCount(name)];

            // Clamp maximum name size
            if (_name.Length > 24)
                _name = new byte[24];
            
            // Encodes only as many characters as the buffer holds, which is what applies the
            // clamp: ASCII maps one character to one byte, so a longer name is cut to its first 24
            // characters.
            enc.GetBytes(name, 0, _name.Length, _name, 0);


            command = new byte[3 + _name.Length + 1];
            
            command[0] = (byte)Definitions.CMD.SET_BT_NAME;
            
            command[2] = (byte)_name.Length;

            Array.Copy(_name, 0, command, 3, _name.Length);

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Uses the same ASCII encoding and 24-byte clamp as StoreName, but under the PIN command
        /// id.
        /// </summary>
        public static byte[] StorePin(String pin)
        {
            ASCIIEncoding enc = new ASCIIEncoding();

            byte[] _pin = new byte[enc.GetByteCount(pin)];

            // Clamp maximum pin size
            if (_pin.Length > 24)
                _pin = new byte[24];

            enc.GetBytes(pin, 0, _pin.Length, _pin, 0);


            command = new byte[3 + _pin.Length + 1];

            command[0] = (byte)Definitions.CMD.SET_BT_PIN;
            
            command[2] = (byte)_pin.Length;

            Array.Copy(_pin, 0, command, 3, _pin.Length);

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Builds a 12-byte configuration payload, and the same layout is sent under whatever
        /// command id the caller passes. The modes and the protocol are translated to device codes
        /// before packing.
        /// </summary>
        public static byte[] SetConfig(Definitions.CMD commandIdent, Configuration conf)
        {
            byte cMode = (byte)Definitions.LookupConnectedOpMode(conf.ConnectedMode);
            byte dMode = (byte)Definitions.LookupDisConnectedOpMode(conf.DisconnectedMode);
            byte protocol = Common.Protocols.IRfidProtocol.GetProtocolByType(conf.Protocol).Code;
            byte buzzer;
            if (conf.BuzzerEnabled)
                buzzer = 1;
            else
                buzzer = 0;

            // Payload bytes 3–9 carry the settings in a fixed order; bytes 10–14 stay zero and
            // byte 15 is the checksum.
            command = new byte[16];

            command[0] = (byte)commandIdent;

            command[2] = 12;
            // Each timeout must lie in 0–255, otherwise Convert.ToByte throws OverflowException.
            command[3] = Convert.ToByte(conf.DevTimeout);
            command[4] = Convert.ToByte(conf.OpTimeout);
            command[5] = cMode;
            command[6] = dMode;
            command[7] = protocol;
            command[8] = buzzer;
            command[9] = Convert.ToByte(conf.BTTimeout);

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Sends the protocol's device code, looked up from the protocol type, as a one-byte
        /// payload.
        /// </summary>
        public static byte[] SetProtocol(RFIDProtocol protocol)
        {
            byte modProtocol = Common.Protocols.IRfidProtocol.GetProtocolByType(protocol).Code;
            command = new byte[5];

            command[0] = (byte)Definitions.CMD.SET_RF_PROTOCOL;
            command[2] = 1;     // Length is just a byte - protocol.
            command[3] = modProtocol;

            SetCheckSum(ref command);

            return command;

        }

        /// <summary>
        /// The payload is only the reversed tag ID, so the length field equals the tag length.
        /// </summary>
        public static byte[] GetTagInfo(byte[] tagId)
        {
            command = new byte[headerBytes + tagId.Length + footerBytes];

            SetCommonComponents(command, (byte)Definitions.CMD.GET_TAG_INFO, tagId);

            Array.Copy(GetLengthBytes(tagId.Length), 0, command, lengthIndex, lengthBytes);

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Encodes the flag as payload byte 1 or 0.
        /// </summary>
        public static byte[] SetBuzzer(bool enabled)
        {
            byte e = 0;
            if (enabled)
                e = 1;
            else
                e = 0;

            command = new byte[5];

            command[0] = (byte)Definitions.CMD.SET_BUZZER;
            command[2] = 1;     // Length is 1
            command[3] = e;

            SetCheckSum(ref command);

            return command;
        }


        /// <summary>
        /// Sends the property code big-endian: code 0x0102 puts 01 at byte 3 and 02 at byte 4.
        /// </summary>
        public static byte[] GetProperty(ushort propertyCode)
        {
            command = new byte[6];

            command[0] = (byte)Definitions.CMD.GET_PROPERTY;
            command[2] = 2;     // Length is 2
            command[3] = (byte)((propertyCode >> 8) & 0xFF);
            command[4] = (byte)((propertyCode) & 0xFF);

            SetCheckSum(ref command);

            return command;
        }

        /// <summary>
        /// Copies caller-built property data as the payload and writes its full 16-bit length into
        /// bytes 1–2, so a 5-byte payload gives length bytes 00 05 and a 9-byte packet.
        /// </summary>
        public static byte[] SetProperty(byte[] data)
        {
            command = new byte[3 + data.Length + 1];

            command[0] = (byte)Definitions.CMD.SET_PROPERTY;
            command[1] = (byte)((data.Length >> 8) & 0xFF);
            command[2] = (byte)((data.Length & 0xFF)); 
            
            Array.Copy(data, 0, command, 3, data.Length);

            SetCheckSum(ref command);

            return command;
        }

        #region Helpers
        /// <summary>
        /// XORs every byte, the last one included, into the final slot, so the last byte must still
        /// be zero when this runs; each builder calls it on a fresh array, where that holds.
        /// Because of this, XORing all bytes of a finished packet gives zero.
        /// </summary>
        public static void SetCheckSum(ref byte[] command)
        {
            byte chk = 0x00;

            foreach (byte b in command)
                chk = (byte)(chk ^ b);

            command[command.Length - 1] = chk;
        }

        /// <summary>
        /// Copies an 8-byte tag ID into bytes 3–10 in its given order, unlike SetCommonComponents,
        /// which reverses it. A tag of any other length writes eight zero bytes there instead, and
        /// a null tag throws ArgumentException.
        /// </summary>
        public static void InsertTagId(byte[] tagId, ref byte[] command)
        {
            if (tagId != null)
            {
                if (tagId.Length == TAG_ID_LENGTH)
                    Array.Copy(tagId, 0, command, 3, tagId.Length);
                // replace the data packet with blank data.
                else
                    Array.Copy(new byte[TAG_ID_LENGTH], 0, command, 3, TAG_ID_LENGTH);
            }
            else
                throw new ArgumentException("TagId is not the correct length.");
        }

        #endregion

        #region Helper functions.

        /// <summary>
        /// Splits a length into big-endian high and low bytes, so 300 (0x012C) gives 01 2C; bits
        /// above 16 are lost in the byte casts.
        /// </summary>
        public static byte[] GetLengthBytes(Int32 length)
        {
            byte[] buffer = new byte[2];

            buffer[0] = (byte)(length >> 8);
            buffer[1] = (byte)(length);

            return buffer;
        }

        /// <summary>
        /// Writes the id at byte 0 and the reversed tag from byte 3; the caller must size the
        /// buffer and fill in the length and checksum afterwards.
        /// </summary>
        public static void SetCommonComponents(byte[] command, byte commandId, byte[] tagId)
        {
            command[0] = commandId;
            byte[] tagIdSwapped = SwapBytesInBuffer(tagId);
            Array.Copy(tagIdSwapped, 0, command, 3, tagIdSwapped.Length);
        }
        #endregion

        #region RFID Specific functions

        /// <summary>
        /// Returns a new array with the bytes in reverse order and leaves the input untouched; {1,
        /// 2, 3} becomes {3, 2, 1}.
        /// </summary>
        static byte[] SwapBytesInBuffer(byte[] buffer)
        {
            byte[] ret = new byte[buffer.Length];

            for (int i = 0; i < buffer.Length; i++)
                ret[i] = buffer[buffer.Length-i-1];

            return ret;
        }
        #endregion
    }
}
