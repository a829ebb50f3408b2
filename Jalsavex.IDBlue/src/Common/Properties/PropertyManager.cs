using System;
using System.Collections;

using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class PropertyManager is used to implent support for each property   */
	/* documented in the IDBlue API.  PropertyManager uses the inner        */
	/* class PropertyMeta to define necessary information for each property */
	/* and provides a generic definition of BuildGetResponse() and          */
	/* BuildSetRequest().                                                   */
	/*                                                                      */
	/* Each derived class of PropertyMeta overrides any method of           */
	/* BuildGetResponse() and BuildSetResponse() which are unique to the    */
	/* property.                                                            */
	/*                                                                      */
	/* PropertyMeta include some basic data members that called derived     */
	/* classes implements and provide support for, such as required maximum */
	/* and minimum values for the property value, a string representation   */
	/* of the tethered property value type (which is a derived type from    */
	/* Jalsavex.IDBlue.Common.Properties.), and string representations of   */
	/* valid values that the property can be assigned.                      */
	/*                                                                      */
	/* The public methods ProcessResponse and BuildRequest rely on a        */
	/* PropertyMeta object that is defined in PropertyMeta by the derived   */
	/* class, where Property is a value of the enumerated type, and the     */
	/* derived class associates with the enumerated type value.  Hence,    */
	/* before #define PROPERTY, you must understand what the enumerated     */
	/* value is and which property it specifies at run-time.                */
	/*                                                                      */
	/* If you extend IDBlue supporting another property then you must       */
	/* evaluate that property and determine if there are nuances of the     */
	/* property that PropertyManager, or more correctly the classes derived */
	/* from PropertyMeta need to be be overridden to support the new        */
	/* property.  Once you understand the nature of the property you can    */
	/* code an appropriate derived class from PropertyMeta, and alter       */
	/* the constructor of PropertyManager to add the new property v.        */
	/*                                                                      */
	/************************************************************************/
	internal class PropertyManager
	{
		private PropertyMeta[]		myProps;
		private Hashtable			properties;

		public PropertyManager()
		{
			// Order does not matter for lookup, but every entry must have a distinct PropertyType.
			// A later duplicate would replace an earlier one in the table.
			myProps = new PropertyMeta[]{	new PropertyContinuousScanEnabled(),
											new PropertyTimestampEnforced(),
											new PropertyDuplicateEliminationTime(),
											new PropertyBuzzerEnabled(),
											new PropertyConnectedMode(),
											new PropertyDisconnectedMode(),
											new PropertyRfidProtocol(),
											new PropertyTimestamp(),
											new PropertyBluetoothTimeout(),
											new PropertyDeviceTimeout(),
											new PropertyRfidTimeout(),
											new PropertyBlockIndex(),
											new PropertyBlockCount(),
											new PropertyBlockData(),
											new PropertyContinuousScanTimeout()
			};

			// initialze the PropertyMeta hashtable using the Property type (which is an
			// enumerated value) as the key.  We can then reference the proper member of 
			// myProps by a property value.
			properties = new Hashtable();
			foreach (PropertyMeta m in myProps)
			{
				// Keyed by the Property enum so each lookup below is a single hashtable access.
				properties[m.PropertyType] = m;
			}
		}

		/// <summary>
		/// Throws ArgumentException instead of returning null when a property has no registered
		/// handler.
		/// </summary>
		public PropertyMeta GetPropertyInfo(Property p)
		{
			if (properties.ContainsKey(p))
				return (PropertyMeta)properties[p];

			throw new System.ArgumentException("Unsupported property: " + p.ToString());
		}

		/// <summary>
		/// Decodes a GET_PROPERTY reply with the handler for p. The buffer must already hold a
		/// successful reply, because handlers assume status Ok.
		/// </summary>
		public Response ProcessResponse(Property p, byte[] buffer)
		{
			if (properties.ContainsKey(p))
			{
				Response r = 
					((PropertyMeta)properties[p]).BuildGetResponse(buffer);
				return r;
			}

			throw new System.ArgumentException("Unsupported property: " + p.ToString());
		}

		/// <summary>
		/// Passes vals through unchanged; the handlers read the value from vals[1].
		/// </summary>
		public byte[] BuildRequest(Property p, params object[] vals)
		{
			if (properties.ContainsKey(p))
			{
				byte[] r = 
					((PropertyMeta)properties[p]).BuildSetRequest(vals);
				return r;
			}

			throw new System.ArgumentException("Unsupported property: " + p.ToString());
		}
	}
}
