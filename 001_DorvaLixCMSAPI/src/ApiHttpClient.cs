/*
 * Base for the CMS HTTP clients. Each call builds its URL from Endpoint, Controller and a method
 * name, and sends the request object as a query string, a JSON body or both. It then parses the
 * JSON reply into a typed ApiResponse. Get, Post and Delete catch every exception and return a
 * response marked as an error, while RetrieveStream lets exceptions reach the caller. Instances
 * built without a client share one lazily created HttpClient.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLix.CMS.API
{
	public class ApiHttpClient
	{
		/// <summary>
		/// With PublicationOnly, threads that race may each run CreateHttpClient, but only one
		/// result is kept. A failed creation is not cached, so the next access tries again.
		/// </summary>
		private static readonly Lazy<HttpClient> _httpClient = new Lazy<HttpClient>(CreateHttpClient, LazyThreadSafetyMode.PublicationOnly);

		private HttpClient _client;

		private static HttpClient CreateHttpClient()
		{
			var handler = new HttpClientHandler
			{
				AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
			};
			return new HttpClient(handler, true);
		}

		private static HttpClient SingletonClient
		{
			get
			{
				var client = _httpClient.Value;
				if (client == null)
					throw new Exception("HTTP client cannot initialize");
				return client;
			}
		}

		public ApiHttpClient(string endpoint, string controller = null, HttpClient client = null)
		{
			Endpoint = endpoint;
			Controller = controller;
			Client = client;
		}

		protected HttpClient Client
		{
			// An injected client always wins; the shared one is used only while none is set.
			get { return _client ?? SingletonClient; }
			set { _client = value; }
		}

		public string Endpoint { get; protected set; }

		public string Controller { get; protected set; }

		/// <summary>
		/// For example, Endpoint "base" or "base/" with Controller "CmsText" both give
		/// "base/CmsText", and a null Controller gives "base/".
		/// </summary>
		public string EndpointUrl
		{
			get
			{
				if (string.IsNullOrWhiteSpace(Endpoint))
					throw new ArgumentException("Endpoint cannot be empty and must reference a valid endpoint.");

				var sb = new StringBuilder(Endpoint);
				if (!Endpoint.EndsWith("/"))
					sb.Append('/');
				sb.Append(Controller);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Used for every send and parse on this instance; the default token is never cancelled.
		/// </summary>
		public CancellationToken CancellationToken { get; set; }

		protected async Task<T> Get<T>(ApiRequest request, string methodName, JsonSerializerSettings deserializerSettings = null) where T : ApiResponse, new()
		{
			try
			{
				// With no query values the URL ends in a bare '?'. InitializeRequest receives
				// message.Content, which this code never sets.
				var message = new HttpRequestMessage(HttpMethod.Get, new Uri(EndpointUrl + "/" + methodName + "?" + request.ToQueryString()));
				InitializeRequest(request, message.Content);
				var response = await Client.SendAsync(message, CancellationToken);
				response.EnsureSuccessStatusCode();
				var content = await response.Content.ReadAsStringAsync();
				// Parsing runs on a pool thread; a token that is already cancelled keeps it from
				// starting.
				return await Task.Run(() => JsonConvert.DeserializeObject<T>(content, deserializerSettings), CancellationToken);
			}
			catch (Exception ex)
			{
				// A non-success status, a network error, cancellation and bad JSON all land here
				// and come back as a new T with ResponseCode Error.
				var resp = new T();
				resp.SetError(ex);
				return resp;
			}
		}

		protected async Task<T> Post<T>(ApiRequest request, string methodName, JsonSerializerSettings deserializerSettings = null) where T : ApiResponse, new()
		{
			try
			{
				// The whole request object goes in the JSON body, including properties its query
				// string leaves out.
				var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
				InitializeRequest(request, content);
				var response = await Client.PostAsync(EndpointUrl + "/" + methodName, content, CancellationToken);
				response.EnsureSuccessStatusCode();
				var result = await response.Content.ReadAsStringAsync();
				return await Task.Run(() => JsonConvert.DeserializeObject<T>(result, deserializerSettings), CancellationToken);
			}
			catch (Exception ex)
			{
				var resp = new T();
				resp.SetError(ex);
				return resp;
			}
		}

		protected async Task<T> Delete<T>(ApiRequest request, string methodName) where T : ApiResponse, new()
		{
			try
			{
				var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
				InitializeRequest(request, content);
				// Sends the request both as a JSON body and as a query string; the reply is parsed
				// with default settings.
				var message = new HttpRequestMessage(HttpMethod.Delete, EndpointUrl + "/" + methodName + "?" + request.ToQueryString()) { Content = content };
				var response = await Client.SendAsync(message, CancellationToken);
				response.EnsureSuccessStatusCode();
				var result = await response.Content.ReadAsStringAsync();
				return await Task.Run(() => JsonConvert.DeserializeObject<T>(result), CancellationToken);
			}
			catch (Exception ex)
			{
				var resp = new T();
				resp.SetError(ex);
				return resp;
			}
		}

		protected async Task<Stream> RetrieveStream(ApiRequest request, string methodName)
		{
			// There is no catch here: failures throw to the caller, who owns the returned stream.
			var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
			InitializeRequest(request, content);
			var resp = await Client.PostAsync(EndpointUrl + "/" + methodName, content, CancellationToken);
			resp.EnsureSuccessStatusCode();
			return await Task.Run(() => resp.Content.ReadAsStreamAsync(), CancellationToken);
		}

		/// <summary>
		/// Hook run before each send, once the content is built; the base does nothing.
		/// </summary>
		protected virtual void InitializeRequest(ApiRequest request, HttpContent content)
		{
		}
	}
}
