/*
 * Value-category client: GetCategory sends a GET with CategoryKey in the query and returns the
 * category in a CmsValueResponse.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using DorvaLix.CMS.API.Data;

#pragma warning disable 1591

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsValueHttpClient : ApiHttpClient
	{
		/// <summary>
		/// Unlike the other clients, controller has no default, so every caller names it.
		/// </summary>
		public CmsValueHttpClient(string endpoint, string controller, System.Net.Http.HttpClient client = null) : base(endpoint, controller, client)
		{
		}

		/// <summary>
		/// Not virtual, unlike the other clients' calls, so a subclass cannot override it.
		/// </summary>
		public async Task<CmsValueResponse> GetCategory(CmsValueRequest request)
		{
			return await Get<CmsValueResponse>(request, "GetCategory");
		}

	}

	public class CmsValueRequest : ApiRequest
	{
		public string CategoryKey { get; set; }

		protected override void ToQueryStringInternal(ref StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			AppendQueryStringValue(ref sb, nameof(CategoryKey), CategoryKey);

		}
	}

	public class CmsValueResponse : ApiResponse
	{
		public CmsValueCategory Category { get; set; }
	}
}
