/*
 * Describes the device timestamp property with code 0x03. Setting sends year minus 2000, then
 * month, day, hour, minute and second, one byte each. Reading rebuilds a DateTime from bytes 5–10
 * of the reply.
 */
using System;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	internal class PropertyTimestamp : PropertyMeta
	{
		public PropertyTimestamp()
		{
			this.valueType = typeof(DateTime);
			this.highInt = 0;
			this.lowInt = 0;
			this.valueSet = null;
			this.propertyCode = 0x03;
			this.myProperty = Property.TimeStamp;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			//set timestamp time
			DateTime dt = DateTime.Parse(vals[1].ToString());
			// Length 8 covers two code bytes plus six time fields; a year outside 2000–2255 does
			// not fit the year byte.
			return new byte[] { (byte)Definitions.CMD.SET_PROPERTY, 0, 8, 
								 (byte)(this.PropertyCode >> 8 & 0xFF), 
								 (byte)(this.PropertyCode & 0xFF), 
								 (byte)(dt.Year - 2000),
								 (byte)(dt.Month),
								 (byte)(dt.Day),
								 (byte)(dt.Hour),
		                         (byte)(dt.Minute),
			                     (byte)(dt.Second),
								 0};
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{

			//get timestamp time

			Response r = new DateTimeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			int year = (int)(Convert.ToInt32(buffer[5]) + 2000);
			int month = (int)buffer[6];
			int day = (int)buffer[7];
			int hour = (int)buffer[8];
			int minute = (int)buffer[9];
			int second = (int)buffer[10];
			DateTime dt;
			
			// An impossible combination such as month 0 or day 31 in a 30-day month makes the
			// constructor throw, and the result falls back to DateTime.MinValue.
			try
			{
				dt = new DateTime(year, month, day, hour, minute, second); 
			}
			catch (ArgumentOutOfRangeException)
			{
				dt = DateTime.MinValue;
			}
						
			((DateTimeResponse)r).dt = dt;
			
			return r;
		}
	}
}
