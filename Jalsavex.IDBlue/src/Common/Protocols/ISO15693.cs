/*
 * Describes the ISO15693 protocol to the rest of the driver, with protocol code 0x01 and
 * eight-byte tag IDs. Each read and write passes straight to the driver's multi-block ReadBlocks
 * or WriteBlocks. It uses the caller's tag ID, or AnyInTag when the overload takes none.
 */
using System.Collections;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Protocols
{
	/// <summary>
	/// Short sting of the Protocol.ISO15693(TagIT-I/TagIT-HF) reader.
	/// </summary>
	internal class ISO15693 : IRfidProtocol
	{
		// 0000’000 to 0000’007 UID (unique identifier) 
		// 0000’008 Data storage format identifier (DSFID) 
		// 0000’009 AFID 
		// 0000’00A Manufacturer code (day) 
		// 0000’00B Manufacturer code (hour)

		public ISO15693()
		{
		}




		/// <summary>
		/// A fresh array is built on each call, so a caller that changes the returned bytes cannot
		/// affect later requests.
		/// </summary>
		public override byte[] AnyInTag { get { return new byte[]{ 0,0,0,0,0,0,0,0 }; } }
		public override string Name { get {return "ISO15693";} }
		public override RFIDProtocol Protocol { get { return RFIDProtocol.ISO15693; } }
		public override byte Code { get { return 0x01; } }
		public override int TagIdLength { get { return 8; } }

		/// <summary>
		/// Driver must be assigned before any block call, because every overload goes through
		/// m_Driver. The tag ID the driver reports in its first out argument is dropped by the
		/// overloads that have no out tagId.
		/// </summary>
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
		public override ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId)
		{
			return m_Driver.ReadBlocks(out tagId, AnyInTag, index, count, out blockArray);
		}

		public override ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray)
		{
			byte[] tId;
			return m_Driver.WriteBlocks(out tId, tagId, index, blockArray);
		}
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray)
		{
			byte[] tId;
			return m_Driver.WriteBlocks(out tId, AnyInTag, index, blockArray);
		}
		public override ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId)
		{
			return m_Driver.WriteBlocks(out tagId, AnyInTag, index, blockArray);
		}
	}
}
