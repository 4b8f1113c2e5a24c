/*
 * Checks MapQuestClient against a fake HTTP handler, so no request leaves the process. Each test
 * puts a RecordingHandler with a canned status and body behind an HttpClient and calls
 * GeoCodeAddressAsync. It then asserts two things: the URI the client built, read back from the
 * handler, and the response the client parsed from the body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DorvaLix.MapQuest;
using Xunit;

namespace Elravan.Tests.MapQuest
{
    public class MapQuestTests
    {
        /// <summary>
        /// Stands at the end of the HttpClient pipeline: it keeps only the last request's URI and
        /// answers with Status and Body. A null Body is sent as an empty string.
        /// </summary>
        private class RecordingHandler : HttpMessageHandler
        {
            public Uri Requested;
            public HttpStatusCode Status = HttpStatusCode.OK;
            public string Body;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requested = request.RequestUri;
                return Task.FromResult(new HttpResponseMessage(Status) { Content = new StringContent(Body ?? "") });
            }
        }

        [Fact]
        public async Task GeocodeResponseIsParsedFromJson()
        {
            var handler = new RecordingHandler
            {
                Body = "{\"info\":{\"statuscode\":0,\"messages\":[]},\"results\":[{\"providedLocation\":{\"location\":\"1 Main St & 2nd\"}," +
                       "\"locations\":[{\"street\":\"1 Main St\",\"latLng\":{\"lat\":39.5,\"lng\":-104.25}}]}]}"
            };
            var client = new MapQuestClient("KEY", new HttpClient(handler));

            var response = await client.GeoCodeAddressAsync("1 Main St & 2nd");

            Assert.StartsWith(MapQuestClient.ServiceUrl + "/geocoding/v1/address?key=KEY", handler.Requested.AbsoluteUri);
            // The ampersand in the address must arrive as %26 and the spaces as %20; an unescaped
            // & would split the address into a second query parameter.
            Assert.Contains("location=1%20Main%20St%20%26%202nd", handler.Requested.AbsoluteUri);
            Assert.Equal(MapQuestStatusCodes.Success, response.Info.StatusCode);
            Assert.Equal("1 Main St & 2nd", response.Results[0].ProvidedLocation.Location);
            Assert.Equal(39.5, response.Results[0].Locations[0].Location.Latitude);
            Assert.Equal(-104.25, response.Results[0].Locations[0].Location.Longitude);
        }

        [Fact]
        public async Task GeocodeServiceErrorsSurface()
        {
            // The status code comes as the name "KeyError" here, while the first test sends the
            // number 0, so the response parser must map both forms onto MapQuestStatusCodes.
            var keyError = new RecordingHandler { Body = "{\"info\":{\"statuscode\":\"KeyError\",\"messages\":[\"bad key\"]},\"results\":[]}" };
            var response = await new MapQuestClient("x", new HttpClient(keyError)).GeoCodeAddressAsync(null);
            Assert.Equal(MapQuestStatusCodes.KeyError, response.Info.StatusCode);
            // A null address still builds a request: the location value is empty and
            // thumbMaps=false is the last parameter.
            Assert.EndsWith("location=&thumbMaps=false", keyError.Requested.AbsoluteUri);

            var failing = new RecordingHandler { Status = HttpStatusCode.InternalServerError };
            // A 500 status throws HttpRequestException rather than returning a response, unlike
            // the key error above, which comes inside a 200 body.
            await Assert.ThrowsAsync<HttpRequestException>(() => new MapQuestClient("x", new HttpClient(failing)).GeoCodeAddressAsync("a"));
        }
    }
}
