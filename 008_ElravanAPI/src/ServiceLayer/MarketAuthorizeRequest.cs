/*
 * Credentials that MarketHttpClient posts to the market authorize action.
 */
using DorvaLix.CMS.API;

namespace Elravan.API.ServiceLayer
{
    public class MarketAuthorizeRequest : ApiRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
