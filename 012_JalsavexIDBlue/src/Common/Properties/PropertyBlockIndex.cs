using System;

using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Properties
{
	/// <summary>
	/// Summary description for PropertyBlockIndex.
	/// </summary>
	class PropertyBlockIndex : PropertyMeta
	{
        /// <summary>
        /// Constructor sets up the valid ranges for the
        /// property and default valeus.
        /// </summary>
		public PropertyBlockIndex() : base()
		{
			valueType		= typeof(Byte);
			valueSet		= null;			// Not used
			highInt			= 0xFF;			// Highest possible value
			lowInt			= 0;			// Lowest possible value
			propertyCode	= 0x000C;		// The IDBlue property code for the property
			myProperty		= Property.BlockIndex;	// Set the enum value for this property
		}
    
        /// <summary>
        /// Returns a response for a get value request for the property
        /// </summary>
        /// <param name="buffer">The XAggro data returned from the unit</param>
        /// <returns>A response object containing a Byte response</returns>
		internal override Response BuildGetResponse(byte[] buffer)
        {
            // The value byte follows the command, checksum, length and two property code bytes, so
            // it sits at offset 5.
            Response resp = new ByteResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
            (resp as ByteResponse).data = buffer[5];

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
            // Only vals[1] is read; byte.Parse throws if its text is not a whole number from 0 to
            // 255.
            byte val = byte.Parse(vals[1].ToString());                 // Convert to an Byte for XAggro serialization
            // Layout is command, checksum, length 3 (two code bytes plus one value byte), code
            // high, code low, value, trailing zero.
            byte[] buffer = new byte[] { (byte) Definitions.CMD.SET_PROPERTY,
									    0x00,
                                        0x03,
                                        (byte) ((propertyCode>>8) & 0xFF),
                                        (byte) (propertyCode & 0xFF),
                                        val,
                                        0x00 };

            // No checksum is set here, so byte 1 stays zero until a caller sets it.
            return buffer;
        }
    }
}
