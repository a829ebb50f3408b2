/*
 * Base for property descriptors: each subclass constructor sets the value type, the allowed range
 * or value names, the property code and the Property identity. BuildSetRequest and
 * BuildGetResponse supply each subclass's wire format. ConvertBuffer checks the big-endian
 * property code in the first two bytes and decodes only boolean values, reading any nonzero third
 * byte as true.
 */
using System;

using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyMeta.
	/// </summary>
	internal abstract class PropertyMeta
	{
		/// <summary>
		/// Stays int unless a subclass constructor overrides it.
		/// </summary>
		protected Type valueType = typeof(int);
		protected string[] valueSet;
		protected int lowInt;
		protected int highInt;
		protected Property myProperty;
		protected ushort propertyCode;
		
		public Property PropertyType
		{
			get {return this.myProperty;}
		}

		public Type MyType
		{
			get {return this.valueType;}
		}

		public string[] ValueSet
		{
			get {return this.valueSet;}
		}

		public int Low 
		{
			get {return this.lowInt;}
		}

		public int High
		{
			get {return this.highInt;}
		}

		public ushort PropertyCode
		{
			get {return propertyCode;}
		}


		internal abstract Response BuildGetResponse(byte[] buffer);
		internal abstract byte[] BuildSetRequest(params object[] vals);

		public virtual object ConvertBuffer(byte[] buf) 
		{
			// E.g. leading bytes 0x00, 0x0A read as code 10; any mismatch with propertyCode throws
			// ArgumentException.
			ushort code = (ushort)((buf[0] << 8) | buf[1]);
			if (code != this.propertyCode)
				throw new ArgumentException("Could not process response: property code does not match");

			if (this.valueType == typeof(bool))
			{
				if (buf[2] == 0)
					return false;
				else
					return true;
			}
			else
				throw new ArgumentException("No protocol type handler implemented for type: " + this.valueType.FullName);
		}
	}

}
