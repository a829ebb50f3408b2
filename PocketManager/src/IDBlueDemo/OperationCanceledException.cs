/*
 * An ApplicationException subtype that defines only a parameterless constructor.
 */
using System;

namespace IDBlueDemo
{
	/// <summary>
	/// Inside IDBlueDemo, this name resolves here rather than to System.OperationCanceledException.
	/// </summary>
	public class OperationCanceledException : ApplicationException
	{
		public OperationCanceledException()
		{
		}
	}
}
