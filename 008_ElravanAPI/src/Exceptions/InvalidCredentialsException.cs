/*
 * Exception for rejected credentials, carrying a fixed message.
 */
using System;

namespace Elravan.API.Exceptions
{
	public class InvalidCredentialsException : Exception
	{
		public InvalidCredentialsException()
			: base("The credentials your supplied are invalid.")
		{
		}
	}
}
