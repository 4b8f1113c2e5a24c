/*
 * Carousel client: GetCarousel POSTs a CmsCarouselRequest to the GetCarousel method and returns a
 * list of carousel items.
 */
using DorvaLix.CMS.API.Data;
using System;
using System.Threading.Tasks;

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsCarouselHttpClient : ApiHttpClient
	{
		public CmsCarouselHttpClient(string endpoint, string controller = "CmsCarousel", System.Net.Http.HttpClient client = null) : base(endpoint, controller, client)
		{
		}

		public virtual async Task<CmsCarouselResponse> GetCarousel(CmsCarouselRequest request)
		{
			return await Post<CmsCarouselResponse>(request, "GetCarousel");
		}
	}

	/// <summary>
	/// There is no query-string override, so Tag travels only in the JSON body that Post sends.
	/// </summary>
	public class CmsCarouselRequest : ApiListRequest
	{
		/// <summary>
		/// Keyname for the Carousel.
		/// </summary>
		public string Tag { get; set; }
	}

	public class CmsCarouselResponse : ApiListResponse<CmsCarouselItem>
	{
	}
}
