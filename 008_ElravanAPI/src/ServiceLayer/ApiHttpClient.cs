/*
 * Serves as the project-level base for HTTP clients; its protected constructor forwards the
 * endpoint, controller name and optional HttpClient to the DorvaLix base.
 */
using DorvaLix.CMS.API;
using System.Net.Http;

namespace Elravan.API.ServiceLayer
{
    public class ApiHttpClient : DorvaLix.CMS.API.ApiHttpClient
    {
        protected ApiHttpClient(string endpoint, string controller, HttpClient client = null) : base(endpoint, controller, client)
        {
        }
    }
}
