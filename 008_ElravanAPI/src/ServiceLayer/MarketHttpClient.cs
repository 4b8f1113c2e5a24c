/*
 * Client for the "market" controller. AuthorizeAsync posts the email and password request to the
 * authorize action and returns the user, the resolved options and the listing.
 */
using DorvaLix.CMS.API;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elravan.API.ServiceLayer
{
    public class MarketHttpClient : ApiHttpClient
    {
        public MarketHttpClient(string endpoint, HttpClient client = null)
        : base(endpoint, "market", client)
        {
        }

        public async Task<MarketAuthorizeResponse> AuthorizeAsync(MarketAuthorizeRequest request)
        {
            return await Post<MarketAuthorizeResponse>(request, "authorize");
        }
    }
}
