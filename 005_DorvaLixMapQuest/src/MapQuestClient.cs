/*
 * Calls the geocoding web service over HTTP and turns its JSON replies into typed objects.
 * GeoCodeAddressAsync builds the request from the shared static ServiceUrl and this instance's
 * key. It passes the request to GetAsync, which throws on a non-success HTTP status and otherwise
 * deserializes the body into the requested MapQuestResponse subtype.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorvaLix.MapQuest
{
    public class MapQuestClient
    {
        public MapQuestClient(string apiKey, HttpClient client = null)
        {
            this.ApiKey = apiKey;
            // Without a supplied client, each instance creates its own HttpClient.
            this.Client = client is null ? new HttpClient() : client;
        }

        protected HttpClient Client { get; }

        public string ApiKey { get; }

        /// <summary>
        /// The geocoding service's address; a setting so that runs can point it at another host.
        /// </summary>
        public static string ServiceUrl { get; set; } = "https://www.mapquestapi.com";

        protected async Task<T> GetAsync<T>(string endpoint) where T : MapQuestResponse
        {
            HttpResponseMessage response = await this.Client.GetAsync(endpoint);
            response.EnsureSuccessStatusCode();

            string text = await response.Content.ReadAsStringAsync();
            return await Task.Run(() => JsonConvert.DeserializeObject<T>(text));
        }

        /// <summary>
        /// A null address gives an empty location value, since interpolating null yields an empty
        /// string; any other address is percent-escaped.
        /// </summary>
        public async Task<MapQuestGeoCodeResponse> GeoCodeAddressAsync(string address) => await this.GetAsync<MapQuestGeoCodeResponse>($"{ServiceUrl}/geocoding/v1/address?key={this.ApiKey}&inFormat=kvp&outFormat=json&location={(address is null ? null : Uri.EscapeDataString(address))}&thumbMaps=false");
    }
}
