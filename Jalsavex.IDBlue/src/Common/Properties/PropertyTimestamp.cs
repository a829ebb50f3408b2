using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.Timestamp                            */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyTimestamp : PropertyMeta
	{
		public PropertyTimestamp()
		{
			valueType = typeof(System.DateTime);
			highInt = 0;
			lowInt = 0;
			valueSet = null;
			propertyCode = 3; // 0x03
			myProperty = Property.TimeStamp;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;

			// Parsed from text, so vals[1] may be a DateTime or a parsable string.
			DateTime dateTime = DateTime.Parse(vals[1].ToString());

			// Data length 8 covers the two code bytes and six clock bytes. The year is stored as
			// an offset from 2000, so 2023 is sent as 23.
			request = new byte[] { 8, 0, 8, // the "8" is our constant.
									(byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  
									(byte)(dateTime.Year-2000), (byte)dateTime.Month, (byte)dateTime.Day,
									(byte)dateTime.Hour, (byte)dateTime.Minute, (byte)dateTime.Second, 0};

			return request;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			Response resp = new DateTimeResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			// A byte offset from 2000 covers years 2000 to 2255.
			int year = Convert.ToInt32(buffer[5]) + 2000; // Note!  That's 2000, NOT 1900!  Works through 2154!
			int month = Convert.ToInt32(buffer[6]);
			int day = Convert.ToInt32(buffer[7]);
			int hour = Convert.ToInt32(buffer[8]);
			int minute = Convert.ToInt32(buffer[9]);
			int second = Convert.ToInt32(buffer[10]);
			DateTime dt;

			try
			{
				// Fields out of range, such as month 0 from a clock that was never set, throw
				// here.
				dt = new DateTime(year, month, day, hour, minute, second);
			}
			catch (ArgumentOutOfRangeException)
			{
				// handle an unset clock on the device.
				dt = DateTime.MinValue;
			}
			(resp as DateTimeResponse).dt = dt;

			return resp;
		}
	}
}
