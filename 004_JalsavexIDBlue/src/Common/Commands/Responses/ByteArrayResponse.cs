namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
	/// Summary description for ByteArrayResponse.
	/// </summary>
	internal class ByteArrayResponse : Response 
	{
		/// <summary>
		/// Holds raw payload bytes for replies that are not decoded further.
		/// </summary>
		public byte[] data;
		public ByteArrayResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command) {}
	}
}
