using System;

namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Thrown when a problem setting properties was detected, or
	/// if for some reason we are unable to retrieve property values.
	/// </summary>
	public class IDBluePropertyErrorException : Exception
	{
		public IDBluePropertyErrorException() 
		{
		}

		/// <summary>
		/// Constructs the exception with a textual message.
		/// </summary>
		/// <param name="msg"></param>
		public IDBluePropertyErrorException(string msg) : base(msg)
		{
		}

		/// <summary>
		/// Constructs the exception with a custom made message.
		/// </summary>
		/// <param name="property">the name of the property you attempted to set.  This corresponds to the name
		///		defined in the derived class e.g. DeviceProperty.Read.Timeout, or its string representation Read.Timeout</param>
		/// <param name="error">the error that this event targets</param>
		/// <example>
		///		<code>throw new IDBluePropertyErrorException("Read.Timeout", "Value must be between 0 and 100, inclusive");</code>
		///		<para>Would generate the message</para>
		///		<code>IDBluePropertyErrorException: Error with property Read.Timeout: Value must be between 0 and 100, inclusive</code>
		/// </example>
		public IDBluePropertyErrorException(string property, string error) : base(string.Format("Error with property {0}: {1}", property, error))
		{
			// Both parts are also kept separately for callers that need the property name without
			// the formatted message.
			this._property = property;
			this._error = error;
		}

		/// <summary>
		/// The property that target of the error within this exception.
		/// </summary>
		public string Property { get { return this._property; } }

		/// <summary>
		/// The error that this event targets
		/// </summary>
		public string Error { get { return this._error; } }

		private string _property;
		private string _error;

	}
}
