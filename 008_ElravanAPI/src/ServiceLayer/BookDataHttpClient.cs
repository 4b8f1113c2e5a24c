/*
 * Calls the "book" controller of the API.
 */
using DorvaLix.CMS.API;
using Newtonsoft.Json;
using Elravan.API.Data;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elravan.API.ServiceLayer
{
    public class BookDataHttpClient : ApiHttpClient
    {
        public BookDataHttpClient(string endpoint, HttpClient client = null)
        : base(endpoint, "book", client)
        {
        }

        /// <summary>
        /// Posts the request to the get_listing action and deserializes the reply as a listing of
        /// the caller-chosen directory type L; deserializerSettings, when given, override the
        /// default JSON handling.
        /// </summary>
        public async Task<ListingResponse<L>> GetListing<L>(ListingRequest request, JsonSerializerSettings deserializerSettings = null) where L : IDirectory
        {
            return await Post<ListingResponse<L>>(request, "get_listing", deserializerSettings);
        }
    }
}
