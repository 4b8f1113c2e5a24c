/*
 * Template client with list, get, save, merge, merge-and-send and delete calls. The first five
 * POST the whole CmsTemplateRequest as JSON, so the Template object and the email addresses travel
 * in the body. Delete sends a DELETE that carries both a body and a query string.
 */
using DorvaLix.CMS.API.Data;
using DorvaLix.Core;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsTemplateHttpClient : ApiHttpClient
	{
		public CmsTemplateHttpClient(string endpoint, string controller = "template", HttpClient client = null)
			: base(endpoint, controller, client)
		{ }


		public virtual async Task<CmsTemplateListResponse> ListTemplates(CmsTemplateRequest request)
		{
			return await Post<CmsTemplateListResponse>(request, "List");
		}

		public virtual async Task<CmsTemplateResponse> GetTemplate(CmsTemplateRequest request)
		{
			return await Post<CmsTemplateResponse>(request, "Get");
		}

		public virtual async Task<CmsTemplateResponse> SaveTemplate(CmsTemplateRequest request)
		{
			return await Post<CmsTemplateResponse>(request, "Save");
		}

		public virtual async Task<CmsTemplateResponse> Merge(CmsTemplateRequest request)
		{
			return await Post<CmsTemplateResponse>(request, "Merge");
		}

		public virtual async Task<CmsTemplateResponse> MergeAndSend(CmsTemplateRequest request)
		{
			return await Post<CmsTemplateResponse>(request, "MergeAndSend");
		}

		public virtual async Task<CmsTemplateListResponse> Delete(CmsTemplateRequest request)
		{
			// A Delete reply is read as a template list.
			return await Delete<CmsTemplateListResponse>(request, "Delete");
		}
	}


	public class CmsTemplateRequest : ApiRequest
	{
		public int? TemplateId { get; set; }
		public System.Guid? TemplateGuid { get; set; }
		public string TemplateTag { get; set; }
		/// <summary>
		/// Template is never written to the query string, so it reaches the server only through a
		/// JSON body.
		/// </summary>
		public CmsTemplate Template { get; set; }
		public string EmailTo { get; set; }
		public string EmailFrom { get; set; }

		protected override void ToQueryStringInternal(ref StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			if (TemplateId.HasValue)
				sb.AppendToken($"UniqueID={TemplateId.Value}", '&');

			if (TemplateGuid.HasValue)
				sb.AppendToken($"TemplateGuid={TemplateGuid}", '&');

			// For example, TemplateId 5 and TemplateTag "welcome mail" on an otherwise new request
			// give "UniqueID=5&TemplateTag=welcome%20mail".
			AppendQueryStringValue(ref sb, nameof(TemplateTag), TemplateTag);
			AppendQueryStringValue(ref sb, nameof(EmailFrom), EmailFrom);
			AppendQueryStringValue(ref sb, nameof(EmailTo), EmailTo);

		}

	}


	public class CmsTemplateResponse : ApiResponse
	{
		public CmsTemplate Template { get; set; }
	}


	public class CmsTemplateListResponse : ApiListResponse<CmsTemplate>
	{
	}
}
