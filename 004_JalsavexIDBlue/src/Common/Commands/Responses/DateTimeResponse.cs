/*
 * Response subtype carrying a timestamp in dt, which stays DateTime.MinValue unless a parser sets
 * it.
 */
using System;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
	/// Summary description for DateTimeResponse.
	/// </summary>
	internal class DateTimeResponse : Response
	{

		public DateTime dt = DateTime.MinValue;

		public DateTimeResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command) {}
	}
}
