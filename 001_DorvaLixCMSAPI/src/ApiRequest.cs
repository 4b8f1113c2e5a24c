/*
 * Base request types whose properties go out either as a JSON body or, through ToQueryString, as
 * URL query values. Subclasses extend the query by overriding ToQueryStringInternal and calling
 * the base first.
 */
using DorvaLix.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace DorvaLix.CMS.API
{
	public class ApiRequest
	{
		public ApiRequest()
		{
			UserId = Guid.Empty;
			PlatformCode = PlatformCodes.NotSet;
		}

		public Guid UserId { get; set; }
		public string LanguageCode { get; set; }
		public DateTime? NewerThan { get; set; }
		public PlatformCodes PlatformCode { get; set; }

		/// <summary>
		/// Produces "Name=value" pairs joined by '&amp;', with no leading '?'; values are URL-encoded.
		/// </summary>
		public string ToQueryString()
		{
			var sb = new StringBuilder();
			ToQueryStringInternal(ref sb);
			return sb.ToString();
		}

		protected virtual void ToQueryStringInternal(ref StringBuilder sb)
		{
			// Defaults add nothing: a NotSet platform, an empty UserId, a blank LanguageCode and a
			// null NewerThan are all skipped, so a new ApiRequest yields "".
			if (PlatformCode != PlatformCodes.NotSet)
				sb.AppendToken(string.Format("{0}={1}", nameof(PlatformCode), PlatformCode), '&');

			if (UserId != Guid.Empty)
				sb.AppendToken(string.Format("{0}={1}", nameof(UserId), UserId), '&');

			AppendQueryStringValue(ref sb, nameof(LanguageCode), LanguageCode);

			if (NewerThan.HasValue)
				sb.AppendToken(string.Format("{0}={1}", nameof(NewerThan), NewerThan.Value.ToUniversalTime().Ticks), '&');
		}

		protected virtual void AppendQueryStringValue(ref StringBuilder sb, string name, string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return;

			sb.AppendToken(name + "=" + Uri.EscapeDataString(value), '&');
		}
	}

	public class ApiListRequest : ApiRequest
	{
		public ApiListRequest()
		{
			PageSize = 10;
			PageNumber = 0;
		}

		public int PageSize { get; set; }
		public int PageNumber { get; set; }

		protected override void ToQueryStringInternal(ref StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			// Paging is always sent; the defaults add "PageSize=10&PageNumber=0" after any base
			// values.
			sb.AppendToken(string.Format("{0}={1}", nameof(PageSize), PageSize), '&');
			sb.AppendToken(string.Format("{0}={1}", nameof(PageNumber), PageNumber), '&');
		}
	}

	public class ApiMultiRequest : ApiRequest
	{
		public ApiMultiRequest()
		{
			Items = new List<Guid>();
		}

		/// <summary>
		/// Items has no query-string output, so it reaches the server only through a JSON body.
		/// </summary>
		public List<Guid> Items { get; }
	}
}
