using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace DorvaLix.CMS.API
{
	/// <summary>
	/// Serializable so an error can travel inside an ApiResponse; only members marked JsonProperty
	/// are written.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[DataContract(Name = "ApiException")]
	public class ApiException : Exception
	{
		/// <summary>
		/// Lets Json.NET build an instance when reading an error back from a response.
		/// </summary>
		[JsonConstructor]
		public ApiException()
		{
		}

		internal ApiException(Exception error)
		{
			// Copies the caught exception's text so it survives serialization, which the base
			// Exception state would not.
			Message = error.Message;
			StackTrace = error.StackTrace;
			// Flattens the inner exception chain into one string, one entry per line.
			MessageFull = error.ToStringAll(Environment.NewLine);
		}

		[JsonProperty("Message")]
		[DataMember(Name = "Message")]
		public override string Message { get; }

		[JsonProperty("StackTrace")]
		[DataMember(Name = "StackTrace")]
		public override string StackTrace { get; }

		[JsonProperty("MessageFull")]
		[DataMember(Name = "MessageFull")]
		public string MessageFull { get; }

		public static ApiException FromException(Exception error)
		{
			return new ApiException(error);
		}
	}
}
