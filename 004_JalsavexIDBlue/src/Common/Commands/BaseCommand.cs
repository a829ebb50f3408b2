/*
 * Builds request frames for the device and turns reply bytes into Response objects. A frame holds
 * the command byte at index 0, a big-endian length at 1–2, the payload from index 3 and an XOR
 * checksum in the last byte. Subclasses supply Command and GenerateRequest. They fill a zeroed
 * array, with SetCommonComponents writing the command byte and the reversed tag ID, and call
 * SetCheckSum last because it covers every earlier byte. SetConnectedOpMode builds the
 * property-set frame that picks a connected mode.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Commands 
{

	internal abstract class BaseCommand
	{
		protected const int dataIndex = 3;		//index of data in a request buffer
		protected const int headerBytes = 3;	//# of bytes at the head of every command
		protected const int footerBytes = 1;	//# of bytes at the tail of every command (checksum)
		protected const int blockSize = 4;		//number of bytes in a block

		//Command codes
		protected const int TAG_ID			= 0x01;		
		protected const int READ_BLOCK		= 0x12;
		protected const int READ_BLOCKS		= 0x13;
		protected const int WRITE_BLOCK		= 0x15;
		protected const int WRITE_BLOCKS	= 0x16;
		protected const int SET_CONFIG		= 0x26;
		protected const int GET_CONFIG		= 0x27;
		protected const int SET_MODE_HEADER	= 0x24;
		protected const int REQ_START		= 0x80;
		protected const int REQ_DONE		= 0x88;

		//constant field sizes
		protected const int blkIdxBytes		= 1;
		protected const int blkCntBytes		= 1;
		protected const int lengthBytes		= 2;
		
		//index of fields
		protected const int lengthIndex		= 1;

		/// <summary>
		/// Commands that parse replies override this; calling the base version throws
		/// NotSupportedException.
		/// </summary>
		public virtual Response ProcessResponse(IRfidProtocol protocol, byte[] buffer) 
		{
			throw new NotSupportedException("This command does not implement protocol/buffer response");	
		}

		/// <summary>
		/// Casts the enum value down to one byte, e.g. BUTTON gives 0xFF.
		/// </summary>
		public byte CommandByte { get { return (byte)this.Command; } }
		public abstract Definitions.CMD Command { get; }
		public abstract byte[] GenerateRequest(params object[] vals);

		/// <summary>
		/// Four-byte frame with no payload and a checksum equal to the command byte, e.g. 0x10
		/// gives {0x10, 0, 0, 0x10}.
		/// </summary>
		protected byte[] SimpleCommand(Definitions.CMD commandId) 
		{
			byte[] command = new byte[] {(byte)commandId, 0, 0, 0};
			SetCheckSum(ref command);
			return command;
		}

		/// <summary>
		/// The command array must already have room past dataIndex for the whole tag ID, which is
		/// stored byte-reversed.
		/// </summary>
		protected static void SetCommonComponents(byte[] command, byte commandId, byte[] tagId) 
		{
			command[0] = commandId;
			byte[] swapped = SwapBytesInBuffer(tagId);
			Array.Copy(swapped, 0, command, dataIndex, swapped.Length);
		}

		/// <summary>
		/// XORs every byte including the last, so the checksum slot must still be zero when this
		/// runs, e.g. {0x10, 0, 0, 0} gets 0x10.
		/// </summary>
		protected static void SetCheckSum(ref byte[] command) 
		{
			byte cksum = 0;
			foreach (byte b in command)
			{
				cksum ^= b;
			}
			command[command.Length - 1] =  cksum;
		}

		/// <summary>
		/// Returns a new reversed copy, e.g. {1, 2, 3} gives {3, 2, 1}.
		/// </summary>
		protected static byte[] SwapBytesInBuffer(byte[] buffer) 
		{
			byte[] swappedIndexes = new byte[buffer.Length];
			for (int i = 0; i < buffer.Length; i++)
			{
				swappedIndexes[i] = buffer[buffer.Length - 1 - i];
			}
			return swappedIndexes;

		}

		/// <summary>
		/// High byte first, e.g. 300 gives {0x01, 0x2C}; bits above the low 16 are dropped.
		/// </summary>
		protected static byte[] GetLengthBytes(int length) 
		{
			byte[] length_bytes = new byte[2];
			length_bytes[0] = (byte)(length >> 8);
			length_bytes[1] = (byte)length;
			return length_bytes;
		}

		/// <summary>
		/// Status is Ok only when the byte at statusIndex is 0x01; any other value gives Failed.
		/// </summary>
		protected Response SimpleReply(Definitions.CMD commandId, byte[] buffer, int statusIndex)
		{
			CommandStatus status = CommandStatus.Failed;
			if (buffer[statusIndex] == 0x01)
			{
				status = CommandStatus.Ok;
			}
			else
			{
				status = CommandStatus.Failed;
			}
			Response r = new Response(buffer, status, commandId);

			return r;
		}

	}

	/// <summary>
	/// Summary description for SetConnectedOpMode.
	/// </summary>
	internal class SetConnectedOpMode : BaseCommand
	{
		/// <summary>
		/// Sent as bytes 0x00 and 0x05 at indexes 3 and 4.
		/// </summary>
		private ushort propertyCode = 0x05;

		public override Definitions.CMD Command { get { return Definitions.CMD.BUTTON; } }

		/// <summary>
		/// vals[0] is the mode; READ_BLOCK also takes a block index from vals[1], and WRITE_BLOCK
		/// takes an index and a Block from vals[1] and vals[2].
		/// </summary>
		public override byte[] GenerateRequest(params object[] vals) 
		{
			ConnectedOpMode connectedMode = (ConnectedOpMode)vals[0];

			byte[] command;
			switch (connectedMode) 
			{ 
				case ConnectedOpMode.REACTIVE:	
					// Index 2 is the payload length, two code bytes plus the mode byte; the mode
					// values 1, 3, 4 and 5 match the MODE_ constants in Definitions.
					command = new byte[] {8, 0, 3, 0, 0, 1, 0};
					command[3] = (byte)(this.propertyCode >> 8 & 0xFF);
					command[4] = (byte)(this.propertyCode & 0xFF);
					break;
				case ConnectedOpMode.TAGID:	
					command = new byte[] {8, 0, 3, 0, 0, 3, 0};
					command[3] = (byte)(this.propertyCode >> 8 & 0xFF);
					command[4] = (byte)(this.propertyCode & 0xFF);
					break;
				case ConnectedOpMode.READ_BLOCK:
					// The index text must parse to 0–255, or byte.Parse throws.
					byte blockIndex = byte.Parse(vals[1].ToString());
					command = new byte[] {8, 0, 4, 0, 0, 4, 0, 0};
					command[3] = (byte)(this.propertyCode >> 8 & 0xFF);
					command[4] = (byte)(this.propertyCode & 0xFF);
					command[6] = blockIndex;
					break;
				case ConnectedOpMode.WRITE_BLOCK:
					byte idx = byte.Parse(vals[1].ToString());
					Block data = (Block)vals[2];
					// A missing block is sent as four zero bytes.
					if (data == null || data.Data == null) 
					{
						byte[] zeros = new byte[4];
						data = new Block(zeros);
					}
					command = new byte[] {8, 0, 8, 0, 0, 5,
											 0, 0, 0, 0, 0, 0};
					command[3] = (byte)(this.propertyCode >> 8 & 0xFF);
					command[4] = (byte)(this.propertyCode & 0xFF);
					command[6] = idx;
					// Only the first four bytes of the block are sent.
					command[7] = data.Data[0];
					command[8] = data.Data[1];
					command[9] = data.Data[2];
					command[10] = data.Data[3];
					break;
				default:
					throw new ArgumentException("Unknown connected mode: " + connectedMode.ToString());
			}
			SetCheckSum(ref command);
			return command;
		}

		public override Response ProcessResponse(IRfidProtocol protocol, byte[] buffer) 
		{
			// The reply status is at byte 5.
			return SimpleReply(this.Command, buffer, 5);
		}

	}
}
