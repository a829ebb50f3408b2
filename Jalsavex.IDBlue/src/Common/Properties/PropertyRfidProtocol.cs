/*
 * Handles the RfidProtocol property, whose wire value is each protocol's own Code byte rather than
 * the RFIDProtocol enum number. Setting goes from a name to the enum to the matching IRfidProtocol
 * and sends its Code, and getting maps a received code back through
 * IRfidProtocol.GetProtocolByCode.
 */
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Protocols;
using Jalsavex.IDBlue.Common.Commands.Responses;

namespace Jalsavex.IDBlue.Common.Properties
{
	/************************************************************************/
	/* Class implementing the property handling for                         */
	/* IDBlue driver property Property.RfidProtocol                         */
	/* see also PropertyManager for info.                                   */
	/************************************************************************/
	internal class PropertyRfidProtocol : PropertyMeta
	{
		public PropertyRfidProtocol()
		{
			valueType = typeof(RFIDProtocol);
			highInt = 0;
			lowInt = 0;

			// Sized for the three entries of IRfidProtocol.List and filled in List order, so the
			// two must keep the same length.
			valueSet= new string[3];
			int i = 0;
			foreach (IRfidProtocol p in IRfidProtocol.List)
			{
				valueSet[i++]=p.Protocol.ToString();
			}

			propertyCode = 6; // 0x06
			myProperty = Property.RfidProtocol;
		}

		internal override byte[] BuildSetRequest(params object[] vals)
		{
			byte[] request;
			RFIDProtocol protocol;

			protocol = (RFIDProtocol)CtxEnum.Parse(typeof(RFIDProtocol), vals[1].ToString(), true);
			IRfidProtocol proto = IRfidProtocol.GetProtocolByType(protocol);

			// For example, TAGIT goes out as its Code 0x02, which gives the frame 8, 0, 3, 0, 6,
			// 2, 0.
			request = new byte[] { 8, 0, 3, (byte)((propertyCode>>8) & 0xFF), (byte)(propertyCode & 0xFF),  (byte)proto.Code, 0 };

			return request;
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			// byte[2] = 13 is length of data to follow
			// [3], 04 = GET_PROPERTY command
			// [4] = subcommand (00 = Ok)
			// [5..] variable length data
			Response resp;
			byte code;
			RFIDProtocol result;

			resp = new ProtocolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			code = (byte)buffer[5];
			// A code that matches no entry in IRfidProtocol.List makes this throw
			// ArgumentException.
			result = IRfidProtocol.GetProtocolByCode(code);
			
			((ProtocolResponse)resp).protocol = result;

			return resp;
		}
	}
}
