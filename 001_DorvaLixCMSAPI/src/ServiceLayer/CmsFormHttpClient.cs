/*
 * Form client: GetForm reads a form by Guid or tag through a GET query, and SubmitForm POSTs the
 * collected field values keyed by field id.
 */
using DorvaLix.CMS.API.Data;
using DorvaLix.Core;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsFormHttpClient : ApiHttpClient
	{
		public CmsFormHttpClient(string endpoint, string controller = "CmsForm", System.Net.Http.HttpClient client = null) : base(endpoint, controller, client)
		{
		}

		public virtual async Task<CmsFormResponse> GetForm(CmsFormRequest request)
		{
			// A GET carries only the query string, so only the values ToQueryString writes reach
			// the server.
			return await Get<CmsFormResponse>(request, "GetForm");
		}

		public virtual async Task<CmsFormSubmitResponse> SubmitForm(CmsFormSubmitRequest request)
		{
			return await Post<CmsFormSubmitResponse>(request, "Submit");
		}
	}

	public class CmsFormRequest : ApiRequest
	{
		/// <summary>
		/// FormGuid is sent only when it has a value, and FormTag only when it is not blank.
		/// </summary>
		public System.Guid? FormGuid { get; set; }
		public string FormTag { get; set; }

		protected override void ToQueryStringInternal(ref StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			if (FormGuid.HasValue)
				sb.AppendToken(string.Format("{0}={1}", nameof(FormGuid), FormGuid), '&');

			AppendQueryStringValue(ref sb, nameof(FormTag), FormTag);

		}
	}

	public class CmsFormResponse : ApiResponse
	{
		public CmsForm Form { get; set; }
	}

	public class CmsFormSubmitRequest : ApiRequest
	{
		public CmsFormSubmitRequest()
		{
			// Keys are field UniqueIDs, filled by CmsForm.CreateSubmitRequest.
			Values = new System.Collections.Generic.Dictionary<int, object>();
		}

		public System.Guid FormGuid { get; set; }
		public System.DateTime SubmitDate { get; set; }

		public System.Collections.Generic.Dictionary<int, object> Values { get; }
		/// <summary>
		/// The getter returns null for a missing id, which looks the same as a stored null; the
		/// setter adds or replaces.
		/// </summary>
		public object this[int fieldId]
		{
			get
			{
				object o;
				if (Values.TryGetValue(fieldId, out o))
					return o;
				else
					return null;
			}
			set { Values[fieldId] = value; }
		}

	}

	public class CmsFormSubmitResponse : ApiResponse
	{
		public int SubmitID { get; set; }
	}
}
