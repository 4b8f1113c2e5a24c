/*
 * Supplies an exception with a fixed not-initialized message, and event arguments that hand a
 * caught exception to event handlers.
 */
using System;

namespace Elravan.API.Data
{
	public class DatabaseNotInitializedException : Exception
	{
		public DatabaseNotInitializedException() :
			base("The database has not been initialized") { }
	}

	public class DatabaseExceptionEventArgs : EventArgs
	{
		public DatabaseExceptionEventArgs(Exception error)
		{
			Exception = error;
		}

		public Exception Exception { get; }
	}
}
