using System;

namespace Elravan.API.Exceptions
{
	/// <summary>
	/// Thrown when a user has no firm that can be resolved.
	/// </summary>
	public class UserFirmNotSetException : Exception
	{
		/// <summary>
		/// Returns an exception indicating that the user's firm cannot be established.
		/// </summary>
		public UserFirmNotSetException()
			: base("The user's firm cannot be established.")
		{
		}
	}
}
