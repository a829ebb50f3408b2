using System;
using System.Text;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// This class encapsulates the packet generation part of the highlevel driver;
	/// translating different events into protocol generated packets recognized by the 
	/// II reader.
	/// </summary>
	internal class PacketGenerator
	{

		// The following constants are fixed except for the command id which
		// will be variable
		const int TAG_ID       = 1;
		const int READ_BLOCK   = 18;
		const int READ_BLOCKS  = 19;
		const int WRITE_BLOCK  = 21;
		const int WRITE_BLOCKS = 22;
		const int SET_CONFIG   = 38;
		const int GET_CONFIG   = 39;
		const int SET_MODE_HEADER = 36;
		const int REQ_START    = 128;
		const int REQ_DONE     = 136;		
	

		const int headerBytes = 3;
		const int footerBytes = 1;
		const int blkIdxBytes = 1;
		const int blkCntBytes = 1;
		const int lengthBytes = 2;
		const int lengthIndex = 1;

		/// <summary>
		/// This single static buffer is reused by every builder, so concurrent calls can overwrite
		/// each other's packets.
		/// </summary>
		static byte[] command;

		private PacketGenerator() {}


		public static byte[] SimpleCommand(Definitions.CMD commandId)
		{
			// Header of id plus two length bytes with length 0, then the XOR checksum byte.
			command = new byte[4];
			command[0] = (byte)commandId;
			
			SetCheckSum(ref command);
			return command;
		}

		public static byte[] LockBlock(byte[] tagId, int index)
		{
			// NOTE! Lock works just as other blocks, except for its command id
			command = new byte[3 + tagId.Length + 1 + 1];			

			SetCommonComponents(command, 0x19, tagId);
						
			command[3+tagId.Length] = (byte)index;

			// The length counts the tag id plus the index byte; for an 8-byte id it is 9 (0x00
			// 0x09).
			Array.Copy(GetLengthBytes(tagId.Length+1), 0, command, 1, 2);
			
			SetCheckSum(ref command);
			
			return command;				
		}

		public static byte[] WriteBlock(byte[] tagId, int index, Block data)
		{
			// Laid out as header, reversed tag, index, the block data, and the checksum.
			command = new byte[3 + tagId.Length + 1 + data.Data.Length + 1];
			
			SetCommonComponents(command, WRITE_BLOCK, tagId);
						
			command[3+tagId.Length] = (byte)index;
			
			Array.Copy(data.Data, 0, command, 3+tagId.Length+1, data.Data.Length);

			Array.Copy(GetLengthBytes(tagId.Length+data.Data.Length+1),0, command, 1, 2);
			SetCheckSum(ref command);
			
			return command;
		}

		public static byte[] WriteBlocks(byte[] tagId, int index, System.Collections.ArrayList blocklist)
		{
			Block tmp = (Block)blocklist[0];
			// Assumes every block has the length of the first; a longer later block overruns the
			// buffer. An empty list throws.
			int dataLength = tmp.Data.Length * blocklist.Count;

			command = new byte[3 + tagId.Length + 1 + 1 + dataLength + 1];
			
			SetCommonComponents(command, WRITE_BLOCKS, tagId);			
			
			command[3+tagId.Length]   = (byte)index;
			command[3+tagId.Length+1] = (byte)blocklist.Count;
			
			// The length counts the tag plus the index byte, the count byte and the data; for
			// example an 8-byte tag and two 4-byte blocks give 18.
			Array.Copy(GetLengthBytes(tagId.Length+dataLength+2),0, command, 1, 2);

			int k = 3 + tagId.Length + 2;
			for (int i=0; i<blocklist.Count; i++) 
			{
				for (int j=0; j<((Block)blocklist[i]).Data.Length; j++) 
				{
					command[k++] = ((Block)blocklist[i]).Data[j];
				}
			}
	
			SetCheckSum(ref command);
			return command;
		}


		/// <summary>
		/// Called when REQUEST is done
		/// </summary>
		/// <returns></returns>
		public static byte[] IndicateReactiveStop(bool isError)
		{
			byte val = (byte)0x00;
			if (!isError) 
			{
				// 1 means success and 0 means an error.
				val = (byte)0x01;
			}

			command = new byte[5];
			command[0] = REQ_DONE;
			command[2] = 1;
			command[3] = val;
			
			SetCheckSum(ref command);
			return command;
		}

		// CONFIGURATION COMMANDS/PROPERTIES

		public static byte[] SetOperatingMode(ConnectedOpMode m, Block b, int index)
		{					
			switch (m)
			{
				case ConnectedOpMode.REACTIVE:									
					command = new byte[] {SET_MODE_HEADER, 
											 0x00, 
											 0x01, 
											 0x01, 
											 0x00  };
					SetCheckSum(ref command);
					break;
				case ConnectedOpMode.TAGID:
					command = new byte[] {SET_MODE_HEADER, 
											 0x00, 
											 0x01, 
											 0x03, 
											 0x00  };
					SetCheckSum(ref command);
					break;
				case ConnectedOpMode.READ_BLOCK:
					byte[] read = new byte[] {	SET_MODE_HEADER,   
												 0x00,            
												 0x02, 
												 0x04, 
												 0x00, 
												 0x00 };			
					// Index byte 4 selects the block to read; byte 2 is the payload length, which
					// is 2 here.
					read[4] = (byte)index;
					command = read;
					SetCheckSum(ref command);
					break;
				case ConnectedOpMode.WRITE_BLOCK:
					if (b == null) 
					{
						throw ( new ArgumentNullException() );
					}

					command = new byte[5+b.Data.Length+1];
					command[0] = SET_MODE_HEADER;
					// The length counts the mode byte, the index byte and the data, plus 1 for the
					// trailing checksum slot, so it is one more than in the other packets.
					Array.Copy(GetLengthBytes(1+b.Data.Length+1),0, command, 1, 2);

					command[3] = 5;
					command[4] = (byte)index;
					Array.Copy(b.Data, 0, command, 5, b.Data.Length);
					SetCheckSum(ref command);
					break;
			}
			return command;		
		}

		/// <summary>
		/// Set the Disconnected mode value
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static byte[] SetDisconnectedOpMode(DisconnectedOpMode mode)
		{
			int val = Definitions.LookupDisConnectedOpMode(mode);

			command = new byte[5];
			command[0] = 0x2a;
			command[2] = 1;
			command[3] = (byte)val;		
			SetCheckSum(ref command);

			return command;
		}

		public static byte[] SetSniff(int min, int max)
		{
			// The names say LSB, but the high byte goes first, so the values go out high byte
			// first; for example 0x0320 gives 0x03 then 0x20.
			byte minLSB = Convert.ToByte((min >> 8) & 0xFF);
			byte minMSB = Convert.ToByte((min)& 0xFF);
			byte maxLSB = Convert.ToByte((max >> 8) & 0xFF);
			byte maxMSB = Convert.ToByte((max) & 0xFF);

			command    = new byte[8];
			
			command[0] = 0x44;
			command[2] = 4;							// skip over DATA.LENGTH.LSB
			command[3] = minLSB;
			command[4] = minMSB;
			command[5] = maxLSB;
			command[6] = maxMSB;
			
			SetCheckSum(ref command);
			return command;
		}

		public static byte[] SetPageScan(int pageScanInterval, int pageScanWindow)
		{
			byte pageScanIntervalLSB = Convert.ToByte((pageScanInterval >> 8) & 0xFF);
			byte pageScanIntervalMSB = Convert.ToByte((pageScanInterval)      & 0xFF);
			byte pageScanWindowLSB   = Convert.ToByte((pageScanWindow >> 8)      & 0xFF);
			byte pageScanWindowMSB   = Convert.ToByte((pageScanWindow)           & 0xFF);

			command    = new byte[8];
			
			command[0] = 0x46;
			command[2] = 4;							// skip over DATA.LENGTH.LSB
			command[3] = pageScanIntervalLSB;
			command[4] = pageScanIntervalMSB;
			command[5] = pageScanWindowLSB;
			command[6] = pageScanWindowMSB;
			
			SetCheckSum(ref command);
			
			return command;
		}

		public static byte[] SetInquiryScan(int inquiryScanInterval, int inquiryScanWindow)
		{
			byte inquiryScanIntervalLSB = Convert.ToByte((inquiryScanInterval >> 8) & 0xFF);
			byte inquiryScanIntervalMSB = Convert.ToByte((inquiryScanInterval)      & 0xFF);
			byte inquiryScanWindowLSB   = Convert.ToByte((inquiryScanWindow >> 8)      & 0xFF);
			byte inquiryScanWindowMSB   = Convert.ToByte((inquiryScanWindow)           & 0xFF);

			command    = new byte[8];
			
			command[0] = 0x48;
			command[2] = 4;							// skip over DATA.LENGTH.LSB
			command[3] = inquiryScanIntervalLSB;
			command[4] = inquiryScanIntervalMSB;
			command[5] = inquiryScanWindowLSB;
			command[6] = inquiryScanWindowMSB;
			
			SetCheckSum(ref command);
			
			return command;
		}


		public static byte[] StoreName(string name)
		{
			ASCIIEncoding encoder= new ASCIIEncoding();
			byte[] nameArr = new byte[encoder.GetByteCount(name)];
			// Names longer than 24 bytes are cut to their first 24 ASCII bytes.
			if (nameArr.Length>24)
			{
				nameArr = new byte[24];
			}
			encoder.GetBytes(name,0,nameArr.Length, nameArr, 0);			
		
			command = new byte[ 4 + nameArr.Length];

			command[0] = 0x42;
			// The length fits in the low byte because it is capped at 24; the high length byte
			// stays 0.
			command[2] = (byte)nameArr.Length;		
			Array.Copy(nameArr, 0, command, 3, nameArr.Length);
			SetCheckSum(ref command);

			return command;
		}

		public static byte[] StorePin(string pin)
		{			
			ASCIIEncoding encoder= new ASCIIEncoding();
			byte[] pinArr = new byte[encoder.GetByteCount(pin)];
			// Pins longer than 24 bytes are cut to their first 24 bytes, the same way StoreName
			// cuts names.
			if (pinArr.Length>24)
			{
				pinArr = new byte[24];
			}
			encoder.GetBytes(pin,0,pinArr.Length, pinArr, 0);
		
			command = new byte[ 4 + pinArr.Length];

			command[0] = 0x40;
			command[2] = (byte)pinArr.Length;		
			Array.Copy(pinArr, 0, command, 3, pinArr.Length);
			SetCheckSum(ref command);

			return command;
		}

		public static byte[] SetConfig(Definitions.CMD commandIdent, Configuration conf)
		{

			byte conn    = (byte)Definitions.LookupConnectedOpMode(conf.ConnectedMode);
			byte dis     = (byte)Definitions.LookupDisConnectedOpMode(conf.DisconnectedMode);
			byte proto   = Common.Protocols.IRfidProtocol.GetProtocolByType(conf.Protocol).Code;
			byte buzzer;

			if (conf.BuzzerEnabled)
				buzzer = 1; 
			else 
				buzzer = 0;

			command    = new byte[16];			
			command[0] = (byte)commandIdent;
			// The payload length is 12; offsets 10 to 14 are left as zero.
			command[2] = 12;
			// Convert.ToByte throws OverflowException for timeouts outside 0..255.
			command[3] = Convert.ToByte(conf.DevTimeout);
			command[4] = Convert.ToByte(conf.OpTimeout);
			command[5] = conn;
			command[6] = dis;
			command[7] = proto;
			command[8] = buzzer;
			command[9] = Convert.ToByte(conf.BTTimeout);

			SetCheckSum(ref command);
			return command;
		}

		public static byte[] SetProtocol(RFIDProtocol protocol)
		{
			byte code= Common.Protocols.IRfidProtocol.GetProtocolByType(protocol).Code;
			command    = new byte[5];
			command[0] = 0x20;
			command[2] = 0x01;							// skip over DATA.LENGTH.LSB
			command[3] = code;
			SetCheckSum(ref command);
			return command;
		}

		/// <summary>
		/// Generate the get tag information command
		/// </summary>
		/// <param name="tagId">The tagId to lookup</param>
		/// <returns>Generated packet</returns>
		public static byte[] GetTagInfo(byte[] tagId)
		{
			command = new byte[3 + tagId.Length+1];

			SetCommonComponents(command, 0x18, tagId);			
			
			// The length counts only the tag id bytes.
			Array.Copy(GetLengthBytes(tagId.Length), 0, command, 1, 2);
			
			SetCheckSum(ref command);
			
			return command;
		}

		/// <summary>
		/// Enable/disable buzzer
		/// </summary>
		/// <param name="enabled">Whether or not Buzzer is enabled after configuration</param>
		/// <returns>generated packet</returns>
		public static byte[] SetBuzzer(bool enabled)
		{
			byte val = (byte)0x00;
			if (enabled) {
				val = (byte)0x01;
			} else {
				val = (byte)0x00;
			}

			command    = new byte[5];
			command[0] = 0x2c;
			command[2] = 0x01;
			command[3] = val;
			SetCheckSum(ref command);
			return command;
		}

		/// <summary>
		/// Generates a get property command packet
		/// </summary>
		/// <param name="propertyCode">The property to fetch</param>
		/// <returns>The generated packet</returns>
		public static byte[] GetProperty(ushort propertyCode)
		{
			{
				command = new byte[6];
				command[0] = 0x09;		
				command[2] = 0x02;
				command[3] = (byte) ((propertyCode>>8) & 0xff);
				command[4] = (byte) (propertyCode & 0xff);
				SetCheckSum(ref command);
				return command;
			}
		}
	
		/// <summary>
		/// Generates a set property command packet
		/// </summary>
		/// <param name="data">The property encoded property array to send</param>
		/// <returns>The generated packet</returns>
		public static byte[] SetProperty(byte[] data)
		{
			command = new byte[ 3 + data.Length + 1];
			command[0] = 0x08;
			// The length is taken from the data that follows, high byte first, so a caller's
			// pre-built header bytes are not expected.
			command[1] = (byte)( (data.Length>>8)& 0xff);
			command[2] = (byte)(data.Length & 0xff);

			Array.Copy(data, 0, command, 3, data.Length);

			SetCheckSum(ref command);
			return command;
		}

		/// <summary>
		/// Set the checksum on the command block (XOR)
		/// </summary>
		/// <param name="command">the command packet</param>
		public static void SetCheckSum(ref byte[] command)
		{
			byte xor=0x00;
			// The XOR covers the whole packet, including the checksum slot itself. That slot must
			// be zero beforehand or the result is wrong.
			foreach (byte val in command)
			{
				xor ^= val;
			}
			// For example, the bytes 0x09 0x00 0x02 0x00 0x0E 0x00 give 0x05.
			command[command.Length-1] = xor;
		}

		/// <summary>
		/// Insert the tagId into the designated position on the command
		/// </summary>
		/// <param name="tagId">The tagId (8 bytes)</param>
		/// <param name="command">The command</param>
		public static void InsertTagId(byte[] tagId, ref byte[] command)
		{					
			// Not called by the builders in this class; they use SetCommonComponents, which
			// accepts a tag id of any length.
			if (tagId != null) 
			{
				if (tagId.Length == 8)
				{
					Array.Copy(tagId, 0, command, 3, tagId.Length);
				}
				else 
				{
					// not supported
					byte[] buf = new byte[8];
					// Any length other than 8 writes eight zero bytes in place of the id.
					Array.Copy(buf, 0, command, 3, buf.Length);
				}
			}
			else 
			{
				throw new ArgumentException("TagId is not the correct length.");
			}
		}

		/// <summary>
		/// Get the length of the string CMD.LENGTH.MSB and CMD.LENGTH.LSB
		/// </summary>
		/// <param name="length">The length to lookup</param>
		/// <returns>The multi-byte array</returns>
		public static byte[] GetLengthBytes(int length)
		{
			byte[] data = new byte[2];
			// High byte first; for example 300 gives 0x01 0x2C.
			data[0] = (byte)((length>>8)&0xFF);
			data[1] = (byte)(length & 0xFF);
			return data;
		}

		/// <summary>
		/// Set components that are common to all operations
		/// </summary>
		/// <param name="command"></param>
		/// <param name="commandId"></param>
		/// <param name="tagId"></param>
		public static void SetCommonComponents(byte[] command, byte commandId, byte[] tagId)
		{
			command[0] = commandId;

			// reverse the bytes for .net specification			
			byte[] resBytes = SwapBytesInBuffer(tagId);

			// copy resbytes to command buffer
			Array.Copy(resBytes, 0, command, 3, resBytes.Length);
		}

		/// <summary>
		/// Swap the tag Id
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		private static byte[] SwapBytesInBuffer(byte[] buffer)
		{
			byte[] result = new byte[buffer.Length];
			for (int i=0; i<buffer.Length; i++) 
			{
				result[i]=buffer[buffer.Length-i-1];
			}
			return result;
		}
	}
}
