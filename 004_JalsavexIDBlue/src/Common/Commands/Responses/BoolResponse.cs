namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
    /// An object that contains a boolean returned by the driver
	/// </summary>	
	internal class BoolResponse : Response
	{
		/// <summary>
		/// Set by the property or command that builds the reply; the constructor leaves it false.
		/// </summary>
		public bool data;

		public BoolResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : 
			base(buffer, status, command) {}
	}
}
