using System;
using System.Collections;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Common.Protocols
{
	/// <summary>
	/// Base class for definition of protocol specific methods.
	/// </summary>
	internal abstract class IRfidProtocol
	{
		/// <summary>
		/// All-zero tag ID passed when no specific tag is addressed; its length equals TagIdLength.
		/// </summary>
		public abstract byte[] AnyInTag { get; }
		public abstract RFIDProtocol Protocol { get; }
		public abstract string Name { get; }
		public abstract byte Code { get; }
		public abstract int TagIdLength { get; }

		/// <summary>
		/// Write a series of Blocks starting at the given index, into any tag in RF reader field.  Write occurs
		/// serially, One block at a time starting at index, to ( index + blockArray.Count).
		/// </summary>
		/// <param name="index">Index to the first block to write to.</param>
		/// <param name="blockArray">ArrayList of Block objects to write to tag.</param>
		/// <returns>ErrorCode</returns>
		/// 
		public abstract ErrorCode WriteBlocks(int index, ArrayList blockArray);
		/// <summary>
		/// Write a series of Blocks starting at the given index, into a specific tag in RF reader field.  Write occurs
		/// serially, One block at a time starting at index, to ( index + blockArray.Count).
		/// </summary>
		/// <param name="tagId">An existing ID of a tag in the RF field to write to.</param>
		/// <param name="index">Index of the first block to write to.</param>
		/// <param name="blockArray">ArrayList of Block objects to write to tag.</param>
		/// <returns>ErrorCode</returns>
		public abstract ErrorCode WriteBlocks(byte[] tagId, int index, ArrayList blockArray);
		/// <summary>
		/// Write a series of Blocks starting at the given index, into any tag in RF reader field.  Supports an 
		/// out parameter to return the ID of the tag that was written to.
		/// </summary>
		/// <param name="index">Index of the first block to write to.</param>
		/// <param name="blockArray">ArrayList of Block objects to write to tag.</param>
		/// <param name="tagId">An out parameter, the tag ID of the tag in the RF field that was written to.</param>
		/// <returns>ErrorCode</returns>
		public abstract ErrorCode WriteBlocks(int index, ArrayList blockArray, out byte[] tagId);
		/// <summary>
		/// Read a series of Blocks from any tag in the RF reader field.
		/// </summary>
		/// <param name="index">An index to the first block to read from tag.</param>
		/// <param name="count">The number of blocks to read starting at index.</param>
		/// <param name="blockArray">An out parameter; the ArrayList of blocks read from the tag.</param>
		/// <returns>ErrorCode</returns>
		public abstract ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray);
		/// <summary>
		/// Read a series of Blocks from a specific tag in the RF reader field.
		/// </summary>
		/// <param name="tagId">The tag ID of the tag to be read.</param>
		/// <param name="index">An index to the first block to read from tag.</param>
		/// <param name="count">The number of blocks to read starting at index.</param>
		/// <param name="blockArray">An out parameter; the ArrayList of blocks read from the tag.</param>
		/// <returns>ErrorCode</returns>
		public abstract ErrorCode ReadBlocks(byte[] tagId, int index, int count, out ArrayList blockArray);
		/// <summary>
		/// Read a series of Blocks from any tag in the RF reader field.
		/// </summary>
		/// <param name="index">An index to the first block to read from tag.</param>
		/// <param name="count">The number of blocks to read starting at index.</param>
		/// <param name="blockArray">An out parameter; the ArrayList of blocks read from the tag.</param>
		/// <param name="tagId">An out parameter; the ID of the tag.</param>
		/// <returns>ErrorCode</returns>
		public abstract ErrorCode ReadBlocks(int index, int count, out ArrayList blockArray, out byte[] tagId);


		// List of all supported protocols
		public static readonly IRfidProtocol[] List = 
						{ new ISO15693()
						  , new TagIT()
						  , new Inside()
						};

		/// <summary>
		/// Get the instance of protocol definition as identified by byte code.
		/// </summary>
		/// <param name="code">A protocol type specified as a byte code.</param>
		/// <returns></returns>
		public static RFIDProtocol GetProtocolByCode(int code)
		{
			// Linear search over the three entries. The first protocol with a matching code wins,
			// so codes must be unique.
			foreach (IRfidProtocol p in List)
			{
				if (p.Code == code)
					return p.Protocol;
			}

			throw new System.ArgumentException("Invalid or unsupported protocol code: " + code);
		}

		/// <summary>
		/// Returns the shared instance from List, so Driver set on it is seen by every caller.
		/// </summary>
		public static IRfidProtocol GetProtocolByType(RFIDProtocol protocol)
		{
			foreach (IRfidProtocol p in List)
			{
				if (p.Protocol == protocol)
					return p;
			}
			throw new System.ArgumentException("Invalid or unsupported protocol code: " + protocol);
		}

		/// <summary>
		/// Each derived class defines a refernce to the low level device object Driver.  
		/// This property returns the instance.
		/// </summary>
		public IDBlueDriver Driver
		{
			get { return m_Driver; }
			set { m_Driver = value; }
		}

		/// <summary>
		/// Null until assigned; every read and write dereferences it.
		/// </summary>
		protected IDBlueDriver m_Driver = null;
	}
}
