/*
 * Exception for a user account that can't be found, with either a default message or one supplied
 * by the caller.
 */
using System;

namespace Elravan.API.Exceptions
{
	public class UserAccountNotFoundException : Exception
	{
		public UserAccountNotFoundException()
			: base("Your user account could not be located.")
		{
		}

		public UserAccountNotFoundException(string message)
			: base(message)
		{
		}
	}
}
