using System;
using System.Net;
using Couchbase.Query;

namespace DorvaLix.Couchbase
{
    public class DatabaseNotInitializedException : Exception
	{
		public DatabaseNotInitializedException() : base("The database has not been initialized") {}
	}

	public class DatabaseExceptionEventArgs : EventArgs
	{
		public DatabaseExceptionEventArgs(Exception error)
		{
			Exception = error;
		}

		public Exception Exception { get; }
	}

	public class NeedCredentialsEventArgs : System.ComponentModel.CancelEventArgs
	{
		public NetworkCredential Credentials { get; set; }
	}

	/// <summary>
	/// These arguments are used as input to get an authentication type (Basic, Negotiate or Session)
	/// and either a full credentials string, or a username and password.  The credentials parameter
	/// supercedes the username/password values, so if credentials are set, then use those.  Otherwise
	/// this class will build a credentials string using username:password and UTF-8 encoding.
	/// </summary>
	public class NeedAuthTypeCredentialsEventArgs : EventArgs
	{
		public NeedAuthTypeCredentialsEventArgs()
		{
			AuthenticationType = "Basic";
		}

		public string AuthenticationType { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public string Credentials { get; set; }
	}

	/// <summary>
	/// Thrown when the requested query source, server or mobile, cannot be used.
	/// </summary>
	public class QuerySourceException : Exception
	{
		public QuerySourceException(QuerySources querySource, Exception innerException = null) : base($"The {querySource} source is not available.", innerException)
		{
			QuerySource = querySource;
		}

		public QuerySources QuerySource { get; }
	}

	public class QueryException : Exception
	{
		/// <summary>
		/// The message combines the error code and text, for example "4000: syntax error".
		/// </summary>
		public QueryException(Error error, Exception innerException) : base($"{error.Code}: {error.Message}", innerException)
		{
		}
	}
}
