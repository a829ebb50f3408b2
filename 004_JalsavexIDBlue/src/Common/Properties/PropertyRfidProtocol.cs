/*
 * Describes the RFID protocol property with code 0x06. Its allowed values are the protocol names
 * from IRfidProtocol.List. Setting turns a protocol name into that protocol's one-byte Code, and
 * reading turns the code byte back into an RFIDProtocol.
 */
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Utils;
using Jalsavex.IDBlue.Common.Protocols;

namespace Jalsavex.IDBlue.Common.Properties
{
	internal class PropertyRfidProtocol : PropertyMeta  
	{
		public PropertyRfidProtocol() 
		{
			this.valueType = typeof(RFIDProtocol);
			this.highInt = 0;
			this.lowInt = 0;
			// The names keep the order of IRfidProtocol.List, and the array is sized to match it.
			this.valueSet = new string[IRfidProtocol.List.Length];
			int index = 0;
			foreach (IRfidProtocol p in IRfidProtocol.List)
			{
				this.valueSet[index++] = p.Protocol.ToString();
			}
			this.propertyCode = 0x06;
			this.myProperty = Property.RfidProtocol;
		}

		internal override byte[] BuildSetRequest(params object[] vals) 
		{
			// vals[1] is converted to text and parsed into an RFIDProtocol before its protocol
			// object is looked up.
			RFIDProtocol newProtocol = (RFIDProtocol)CtxEnum.Parse(typeof(RFIDProtocol), vals[1].ToString(), true);
			IRfidProtocol p = IRfidProtocol.GetProtocolByType(newProtocol);
			return new byte[] { (byte)Definitions.CMD.SET_PROPERTY, 0, 3, (byte)(this.PropertyCode >> 8 & 0xFF), (byte)(this.PropertyCode & 0xFF), p.Code, 0 };
		}

		internal override Response BuildGetResponse(byte[] buffer)
		{
			Response r = new ProtocolResponse(buffer, CommandStatus.Ok, Definitions.CMD.GET_PROPERTY);
			// The device's protocol code is at byte 5 of the reply.
			byte code = buffer[5];
			RFIDProtocol protocol = IRfidProtocol.GetProtocolByCode(code);
			((ProtocolResponse)r).protocol = protocol;
			return r;
		}

	}
}
