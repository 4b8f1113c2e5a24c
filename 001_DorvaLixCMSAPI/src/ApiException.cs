/*
 * Holds an exception's message, stack trace and full text in a form Json.NET and DataContract
 * serializers can write and read, so an error can travel inside an API response.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace DorvaLix.CMS.API
{
	/// <summary>
	/// OptIn serializes only members marked JsonProperty, so base Exception state such as
	/// InnerException and Data is left out.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[DataContract(Name = "ApiException")]
	public class ApiException : Exception
	{
		[JsonConstructor]
		public ApiException()
		{
		}

		internal ApiException(Exception error)
		{
			_message = error.Message;
			_stackTrace = error.StackTrace;
			MessageFull = error.ToStringAll(Environment.NewLine);
		}

		// The overrides cannot take setters, so Json.NET reads and writes their fields.
		[JsonProperty("Message")]
		[DataMember(Name = "Message")]
		private string _message;
		public override string Message => _message;

		[JsonProperty("StackTrace")]
		[DataMember(Name = "StackTrace")]
		private string _stackTrace;
		public override string StackTrace => _stackTrace;

		[JsonProperty("MessageFull")]
		[DataMember(Name = "MessageFull")]
		public string MessageFull { get; set; }

		public static ApiException FromException(Exception error)
		{
			return new ApiException(error);
		}
	}
}
