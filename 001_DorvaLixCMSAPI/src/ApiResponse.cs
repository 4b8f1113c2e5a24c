/*
 * Reply shapes parsed from the CMS: a status code, a more-items flag, a message and an error, plus
 * list and per-item variants.
 */
using System;
using System.Collections.Generic;

namespace DorvaLix.CMS.API
{
	public class ApiResponse
	{
		public ApiResponse()
		{
			ResponseCode = ApiResonseCode.NotSet;
			MoreItems = false;
		}

		public ApiResonseCode ResponseCode { get; set; }
		public bool MoreItems { get; set; }
		public ApiException Error { get; set; }
		public string Message { get; set; }

		/// <summary>
		/// ApiHttpClient calls this when a request fails, so callers check ResponseCode instead of
		/// catching exceptions.
		/// </summary>
		public void SetError(Exception error)
		{
			ResponseCode = ApiResonseCode.Error;
			Message = error.Message;
			Error = ApiException.FromException(error);
		}
	}

	public class ApiListResponse<T> : ApiResponse
	{
		public ApiListResponse()
		{
			Items = new List<T>();
		}

		/// <summary>
		/// With no setter, Json.NET fills this list, which is created in the constructor, when it
		/// reads a reply.
		/// </summary>
		public List<T> Items { get; }
	}

	public class ApiMultiResponse : ApiResponse
	{
		public ApiMultiResponse()
		{
			Responses = new List<ApiMultiResponseItem>();
		}

		public List<ApiMultiResponseItem> Responses { get; }
	}

	public class ApiMultiResponseItem
	{
		public ApiMultiResponseItem()
		{
			ResponseCode = ApiResonseCode.NotSet;
		}

		public Guid Id { get; set; }
		public ApiResonseCode ResponseCode { get; set; }
		public string Message { get; set; }
	}
}
