/*
 * Describes the duplicate-elimination property (code 2), a UInt16 recorded with lowInt 0 and
 * highInt 8192, and converts it to and from raw frames. BuildSetRequest writes the value
 * big-endian into bytes 5 and 6 of an eight-byte request, and BuildGetResponse reads those same
 * two bytes back into an IntegerResponse.
 */
using System;
using Jalsavex.IDBlue.Common.Commands.Responses;

// disable 1591 warning for missing xml comments
#pragma warning disable 1591

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyDuplicateEliminationTime.
	/// </summary>
	internal class PropertyDuplicateEliminationTime : PropertyMeta
	{
		public PropertyDuplicateEliminationTime()
		{
			valueType = typeof(UInt16);
			valueSet = null;
			highInt = 8192;
			lowInt = 0;
			propertyCode = 2;
			myProperty = Property.DuplicateElimination;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			UInt16 val = Convert.ToUInt16(vals[1]);
			// build the request
			byte[] myRequest = 
				{
					(byte)(8),
					(byte)(0),
					(byte)(4),
					(byte)((propertyCode >> 8) & 0xFF),
					(byte)(propertyCode & 0xFF),
					(byte)((val >> 8) & 0xFF),
					(byte)(val & 0xFF),
					(byte)(0)
				};
			return myRequest;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response response;
			response = new IntegerResponse(buffer, CommandStatus.Ok,
				Definitions.CMD.GET_PROPERTY);
			ushort high = buffer[5];
			ushort low = buffer[6];
			// High byte first: bytes 0x1F and 0x40 give 31 * 256 + 64 = 8000.
			ushort returnVal = (ushort)((high << 8) + low);
			(response as IntegerResponse).number = returnVal;
			return response;
		}
	}
}
