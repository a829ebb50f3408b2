/*
 * Describes how each device property is written with a SET_PROPERTY frame and read back from a
 * GET_PROPERTY reply. The abstract base holds the property's metadata (value type, numeric range,
 * optional value set, property code) with defaults that a concrete subclass overwrites in its
 * constructor. Set frames are laid out as the command byte, a zero, a length byte counting the two
 * code bytes plus the value bytes, the big-endian property code, the value, and a trailing zero
 * that the length does not count. Get replies are read from offset 5 onward, after the five header
 * bytes.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// This is the abstract class that will be subclassed for more specific
	/// requirements balancing the communications line with our ability for
	/// memory and processing.
	/// 
	/// This may even need to be recoded as a set which is a singleton because
	/// this will occupy an incredible amount of space.
	/// </summary>
	internal abstract class PropertyMeta
	{
		protected PropertyMeta()
		{
		}

		abstract internal Response BuildGetResponse(byte[] buffer);

		abstract internal byte[] BuildSetRequest(params object[] vals);

		/// <summary>
		/// These are the defaults kept when a subclass constructor leaves a field unset. The UInt16
		/// and UInt8 bases set none of them, so their property code stays 0.
		/// </summary>
		protected System.Type valueType = typeof(Int32);
		protected string[] valueSet = null;
		protected Int32 lowInt = 0;
		protected Int32 highInt = 0;
		protected Property myProperty = Property.ContinuousScanEnable;
		protected ushort propertyCode = 0;

		/// <summary>
		/// Default implementation does not seem to be byte serializable.
		/// </summary>
		public virtual object ConvertBuffer(byte[] buf)
		{ 
			// check to see if this buffer can be translated here
			// id should be the first two bytes
			ushort response = (ushort)((buf[0] << 8) | buf[1]);
			// The first two bytes are the property code, high byte first, so code 14 arrives as
			// 0x00, 0x0E. A mismatch means the buffer belongs to another property.
			if (response != propertyCode)
			{
				throw new ArgumentException("Could not process response: property code does not match");
			}

			if (valueType == typeof(bool))
			{
				// Any nonzero third byte reads as true, so the buffer needs at least three bytes.
				if (buf[2] == 0)
					return false;
				else
					return true;
			}

			throw new ArgumentException("No protocol type handler implemented for type: " + valueType.FullName);
		}

		public Property PropertyType
		{
			get { return myProperty; }
		}
		public Type MyType
		{
			get { return valueType; }
		}
		public string[] ValueSet
		{
			get { return valueSet; }
		}
		public Int32 Low
		{
			get { return lowInt; }
		}
		public Int32 High
		{
			get { return highInt; }
		}
		public ushort PropertyCode
		{
			get { return propertyCode; }
		}
	}

	internal class PropertyBaseUInt16 : PropertyMeta
	{
		public PropertyBaseUInt16()
		{
		}
		
		internal override byte[] BuildSetRequest(params object[] vals)
		{
			// The value comes from vals[1]; vals[0] is not read. Convert.ToUInt16 throws for
			// values outside 0 to 65535, and 300 becomes 0x01, 0x2C in the value bytes.
			ushort one = Convert.ToUInt16(vals[1]);
			return new byte[8]{(byte)Definitions.CMD.SET_PROPERTY, 0, 4, 
								  /* communication properties */
								  (byte)(propertyCode >> 8 & 0xFF), 
								  (byte) (propertyCode & 0xFF), 
									 (byte) (one >> 8 & 0xFF), (byte) (one & 0xFF), 0};
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response retVal = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			// big endian
			ushort val1 = buffer[5];
			ushort val2 = buffer[6];
			// The high byte is at offset 5 and the low byte at 6, so 0x01 and 0x2C give 300.
			ushort val = (ushort)((val1 << 8) | val2);
			((IntegerResponse)retVal).number = val;

			return retVal;
		}


	}

	internal class PropertyBaseUInt8 : PropertyMeta
	{
		public PropertyBaseUInt8()
		{
		}
		
		internal override byte[] BuildSetRequest(params object[] vals)
		{
			// Parsing the value's text form throws for anything outside 0 to 255.
			byte one = Byte.Parse((vals[1]).ToString());
			return new byte[7]{(byte)Definitions.CMD.SET_PROPERTY, 0, 3, 
								  /* communication properties */
								  (byte)(propertyCode >> 8 & 0xFF), 
								  (byte) (propertyCode & 0xFF), 
									 one, 0};
		}
		
		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response retVal = new IntegerResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			byte val1 = buffer[5];
			((IntegerResponse)retVal).number = Convert.ToInt32(val1);

			return retVal;
		}


	}

	internal class PropertyBlockCount : PropertyMeta
	{
		public PropertyBlockCount()
		{
			valueType   = typeof(byte);
			valueSet    = null;
			highInt     = 0xFF;
			lowInt      = 0x00;
			propertyCode = 14;
			myProperty  = Property.BlockCount;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response retVal = new ByteResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			((ByteResponse)retVal).data = buffer[5];

			return retVal;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte val = Byte.Parse((vals[1]).ToString());

			return new byte[7]{
				(byte)Definitions.CMD.SET_PROPERTY, 
				0, 
				3, 
				(byte)(propertyCode >> 8 & 0xFF), 
				(byte) (propertyCode & 0xFF), 
				val,
				0
			};
		}
	}

	internal class PropertyBlockData : PropertyMeta
	{
		public PropertyBlockData()
		{
			valueType   = typeof(byte[]);
			valueSet    = null;
			highInt     = 0;
			lowInt      = 0;
			propertyCode = 13;
			myProperty  = Property.BlockData;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response retVal = new ByteArrayResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			// Skips the five header bytes and one trailing byte, so a 14-byte reply gives 8 data
			// bytes. Under 6 bytes the array size is negative and the allocation throws.
			int dataSize = buffer.Length - 5 - 1;
			byte[] data = new byte[dataSize];
			Array.Copy(buffer, 5, data, 0, dataSize);
			((ByteArrayResponse)retVal).data = data;

			return retVal;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] val = (byte[])vals[1];
			if (val.Length > 8) 
			{
				throw new ArgumentException("Invalid length for blockData; maximum size is 8 bytes");
			}
			// The length counts the two code bytes plus the data. 8 data bytes give payload 10 and
			// a 14-byte frame whose last byte stays 0.
			int payload = 2 + val.Length;
			byte[] buf = new byte[payload + 4];
			buf[0] = (byte)Definitions.CMD.SET_PROPERTY;
			buf[1] = 0;
			buf[2] = (byte) (payload & 0xFF);
			buf[3] = (byte) (propertyCode >> 8 & 0xFF);
			buf[4] = (byte) (propertyCode & 0xFF);
			Array.Copy(val, 0, buf, 5, val.Length);
			return buf;
		}
	}
}
