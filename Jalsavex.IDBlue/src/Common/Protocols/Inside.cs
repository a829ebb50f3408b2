/*
 * Describes the Inside protocol, with protocol code 0x05 and eight-byte tag IDs. Reads go straight
 * to the driver's multi-block ReadBlocks, aimed at the given tag or at AnyInTag. Every WriteBlocks
 * overload throws NotSupportedException, so callers must not write through this protocol.
 */
using System;
using System.Collections;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Protocols
{
	/// <summary>
	/// Short sting of the Protocol.Inside(TagIT-HFI/TagITPlus-HF) reader.
	/// </summary>
	internal class Inside : IRfidProtocol
	{
		public override byte[] AnyInTag 
		{ 
			get 
			{
				// Built anew on each get, so the caller owns the returned array.
				byte[] TagitHFID = { 0,0,0,0,0,0,0,0 };
				return TagitHFID; 
			} 
		}

		public override string Name { get {return "Inside";} }
	
		public override RFIDProtocol Protocol { get { return RFIDProtocol.INSIDE; } }
		public override byte Code { get { return 0x05; } }
		public override int TagIdLength { get { return 8; } }
		public override ErrorCode ReadBlocks(byte[] tagId, int index, int count, out ArrayList blockArray)
		{
			byte[] t;
			return m_Driver.ReadBlocks(out t, tagId, index, count, out blockArray);
		}
		public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray)
		{
			byte[] t;
			return m_Driver.ReadBlocks(out t, AnyInTag, index, count, out blockArray);
		}
		/// <summary>
		/// This is the only read overload that hands the driver's reported tag ID back to the
		/// caller.
		/// </summary>
		public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId)
		{
			return m_Driver.ReadBlocks(out tagId, AnyInTag, index, count, out blockArray);
		}

		public override ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray)
		{
			throw new NotSupportedException();
		}
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray)
		{
			throw new NotSupportedException();
		}
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId)
		{
			throw new NotSupportedException();
		}

	}
}
