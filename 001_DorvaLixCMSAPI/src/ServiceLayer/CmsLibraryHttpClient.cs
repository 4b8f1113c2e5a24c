/*
 * Library client: GetItems sends a GET with the library key and options in the query, and returns
 * library items along with the library itself.
 */
using System;
using System.Text;
using DorvaLix.CMS.API.Data;
using System.Threading.Tasks;

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsLibraryHttpClient : ApiHttpClient
	{
		public CmsLibraryHttpClient(string endpoint, string controller = "CmsLibrary", System.Net.Http.HttpClient client = null)
			: base(endpoint, controller, client)
		{ }

		public virtual async Task<CmsLibraryResponse> GetItems(CmsLibraryRequest request)
		{
			return await Get<CmsLibraryResponse>(request, "GetItems");
		}

	}


	public class CmsLibraryRequest : ApiRequest
	{
		public CmsLibraryRequest()
		{
			IncludeChildItems = false;
			IncludeComments = false;
		}

		public string LibraryKey { get; set; }
		public bool IncludeChildItems { get; set; }
		public bool IncludeComments { get; set; }
		public System.Guid? ItemGuid { get; set; }

		protected override void ToQueryStringInternal(ref System.Text.StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			AppendQueryStringValue(ref sb, nameof(LibraryKey), LibraryKey);
			// bool.ToString gives "True" or "False", never a blank, so both flags are always sent;
			// by default that is "IncludeChildItems=False&IncludeComments=False".
			AppendQueryStringValue(ref sb, nameof(IncludeChildItems), IncludeChildItems.ToString());
			AppendQueryStringValue(ref sb, nameof(IncludeComments), IncludeComments.ToString());
			// ItemGuid is added only when it has a value, and it is escaped like the other values.
			if (ItemGuid.HasValue)
				AppendQueryStringValue(ref sb, nameof(ItemGuid), ItemGuid.Value.ToString());

		}

	}


	public class CmsLibraryResponse : ApiListResponse<CmsLibraryItem>
	{

		public CmsLibrary Library { get; set; }

	}
}
