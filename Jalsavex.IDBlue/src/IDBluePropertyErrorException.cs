using System;

namespace Jalsavex.IDBlue
{

	/// <summary>
	/// Exception thrown when there is an error finding the desired IDBlue device, changing the desired
	/// IDBlue device, Setting or Getting properties, or performing operations on the IDBlue device that
	/// are not specific to any other exception.
	/// </summary>
	public class IDBluePropertyErrorException : Exception
	{
		public IDBluePropertyErrorException() : base()
		{
		}

		public IDBluePropertyErrorException(string msg) : base (msg)
		{
		}
		private string _property;
		private string _error;
		/// <summary>
		/// The message takes the form "Error with property X: Y" and both parts stay readable
		/// through Property and Error.
		/// </summary>
		public IDBluePropertyErrorException(string property, string error) :
			base(string.Format("Error with property {0}: {1}", property, error))
		{
			this._property = property;
			this._error = error;
		}

		/// <summary>
		/// The IDBlue property that we are having difficulties finding
		/// </summary>
		public string Property
		{
			get
			{
				return _property;
			}
		}

		/// <summary>
		/// The error we are having difficulties finding
		/// </summary>
		public string Error
		{
			get
			{
				return _error;
			}
		}
	}
}
