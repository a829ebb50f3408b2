using System;

using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyTimestampEnforced.
	/// </summary>
	class PropertyTimestampEnforced : PropertyMeta
	{
        /// <summary>
        /// Constructor sets up the valid ranges for the
        /// property and default valeus.
        /// </summary>
		public PropertyTimestampEnforced() : base()
		{
			valueType		= typeof(Boolean);
			valueSet		= null;				// Not used
			highInt			= 1;				// Highest possible value
			lowInt			= 0;				// Lowest possible value
			propertyCode	= 0x0001;			// The IDBlue property code for the property
			myProperty		= Property.EnforceTimestamp;	// Set the enum value for this property
		}
    
        /// <summary>
        /// Returns a response for a get value request for the property
        /// </summary>
        /// <param name="buffer">The XAggro data returned from the unit</param>
        /// <returns>A response object containing a boolean response</returns>
		internal override Response BuildGetResponse(byte[] buffer)
        {
            Response resp = new BoolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
            (resp as BoolResponse).data = buffer[5] != 0;  // Make this Boolean for .NET

            return resp;
        }

        /// <summary>
        /// Returns an XAggro buffer that can be sent to the unit containing
        /// a request to set the current value for this property
        /// </summary>
        /// <param name="vals">A list of objects to be used to determine the new value.
        /// vals[1] must contain the new value</param>
        /// <returns>An XAggro encoded buffer</returns>
        internal override byte[] BuildSetRequest(params object[] vals)
        {
            bool val = (bool) vals[1];                                  // Convert to an Boolean for .NET
            // True is sent as 0xFF rather than 1, even though highInt is 1.
            byte cVal = (val ? (byte) 0xFF : (byte) 0x00);              // Convert to a byte for XAggro serialization
            // Same seven byte layout as other single byte properties, and the checksum is left
            // zero here.
            byte[] buffer = new byte[] { (byte) Definitions.CMD.SET_PROPERTY,
									    0x00,
                                        0x03,
                                        (byte) ((propertyCode>>8) & 0xFF),
                                        (byte) (propertyCode & 0xFF),
                                        cVal,
                                        0x00 };

            return buffer;
        }
    }
}
