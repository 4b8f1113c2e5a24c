/*
 * Text client: GetText sends a GET whose query carries the base request values plus TextTag, and
 * reads the reply into a CmsTextResponse.
 */
using System;
using System.Text;
using DorvaLix.CMS.API.Data;
using System.Threading.Tasks;

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsTextHttpClient : ApiHttpClient
	{
		public CmsTextHttpClient(string endpoint, string controller = "CmsText", System.Net.Http.HttpClient client = null) : base(endpoint, controller, client)
		{
		}

		public virtual async Task<CmsTextResponse> GetText(CmsTextRequest request)
		{
			return await Get<CmsTextResponse>(request, "GetText");
		}
	}


	public class CmsTextRequest : ApiRequest
	{
		public string TextTag { get; set; }

		protected override void ToQueryStringInternal(ref System.Text.StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			// A null or whitespace TextTag is left out, so the query then names no text.
			AppendQueryStringValue(ref sb, nameof(TextTag), TextTag);

		}
	}

	public class CmsTextResponse : ApiResponse
	{
		public CmsText Text { get; set; }
	}
}
