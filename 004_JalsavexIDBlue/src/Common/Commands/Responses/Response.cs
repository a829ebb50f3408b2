/*
 * Base reply object recording the command answered, its status and the raw reply bytes, with
 * subtypes adding decoded fields. Only the three-argument constructor sets Buffer, so the other
 * constructors leave it null.
 */
using System;

namespace Jalsavex.IDBlue.Common.Commands.Responses 
{
	using Jalsavex.IDBlue.Common.Commands;
	using Jalsavex.IDBlue.Common.Utils;


	/// <summary>
	/// Summary description for Response.
	/// </summary>
	internal class Response
	{
		public Definitions.CMD Command;
		public CommandStatus Status;
		public byte[] Buffer;
		public bool isAsync = false;

		public Response()
		{
		}

		public Response(CommandStatus status) 
		{
			this.Status = status;
		}

		public Response(CommandStatus status, Definitions.CMD command)
		{
			this.Status = status;
			this.Command = command;
		}

		public Response(byte[] buffer, CommandStatus status, Definitions.CMD command) 
		{
			this.Status = status;
			this.Command = command;
			this.Buffer = buffer;
		}
	}
}
