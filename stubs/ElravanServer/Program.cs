// Stand-in for the Elravan back end (the web API of parts 008 and 001, the Sync Gateway and the
// MapQuest geocoding service): one ASP.NET Core program over an in-memory document store.
// Start: dotnet run --project stubs/ElravanServer -- --urls http://127.0.0.1:5080 --data stubs/ElravanServer/data.json
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElravanServer
{
	/// <summary>
	/// The numbers of 001's ApiResonseCode the clients read outcomes from.
	/// </summary>
	public static class Codes
	{
		public const int OK = 1;
		public const int Error = 2;
		public const int AuthFailure = 3;
		public const int NoOp = 4;
	}

	/// <summary>
	/// A route's request could not be served; becomes an answer with the code and message.
	/// </summary>
	public class ApiFault : Exception
	{
		public int Code { get; }
		public ApiFault(int code, string message) : base(message) { Code = code; }
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			// --encrypt TEXT prints a password as a user's document keeps it, for writing data files.
			if (args.Length == 2 && args[0] == "--encrypt")
			{
				Console.WriteLine(DorvaLix.Core.Encrypt.EncryptString(args[1]));
				return;
			}
			Build(args).Run();
		}

		/// <summary>
		/// The server on the store of the data file named by --data (else data.json beside it).
		/// </summary>
		public static WebApplication Build(string[] args)
		{
			var i = Array.IndexOf(args, "--data");
			var dataFile = i >= 0 && i + 1 < args.Length ? args[i + 1] : Path.Combine(AppContext.BaseDirectory, "data.json");
			var store = Store.Load(dataFile);

			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			var app = builder.Build();

			MapApi(app, store, "member", Member.Handle);
			MapApi(app, store, "staff", Staff.Handle);
			MapApi(app, store, "invoices", Staff.HandleInvoices);
			foreach (var controller in new[] { "CmsCarousel", "CmsForm", "CmsLibrary", "template", "CmsText" })
				MapApi(app, store, controller, Cms.Handle);
			// The value category client is given its controller by the caller.
			app.MapGet("/{controller}/GetCategory", (HttpContext ctx, string controller) => Call(ctx, store, Cms.Handle, "GetCategory"));
			app.MapGet("/geocoding/v1/address", (HttpContext ctx) => { lock (store.Lock) return Geocode(ctx, store); });
			Gateway.Map(app, store);

			app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("ElravanServer listening on " + string.Join(", ", app.Urls)));
			return app;
		}

		static void MapApi(WebApplication app, Store store, string controller, Func<Store, string, JObject, JObject> handler)
		{
			app.MapMethods($"/{controller}/{{method}}", new[] { "GET", "POST", "DELETE" }, (HttpContext ctx, string method) => Call(ctx, store, handler, method));
		}

		/// <summary>
		/// The request is the JSON body merged with the query string; the answer always travels with
		/// status 200 and carries its outcome in ResponseCode, as the clients expect.
		/// </summary>
		static async Task<IResult> Call(HttpContext ctx, Store store, Func<Store, string, JObject, JObject> handler, string method)
		{
			JObject answer;
			try
			{
				var text = await ReadBody(ctx);
				var request = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
				foreach (var q in ctx.Request.Query)
					request[q.Key] = (string)q.Value;
				lock (store.Lock)
					answer = handler(store, method.ToLowerInvariant(), request);
				if (answer == null)
					return Results.NotFound();
				answer["ResponseCode"] ??= Codes.OK;
			}
			catch (Exception ex)
			{
				// Only a failure carries an Error; a refusal (sign-in, no-op) carries its message.
				var code = (ex as ApiFault)?.Code ?? Codes.Error;
				answer = new JObject { ["ResponseCode"] = code, ["Message"] = ex.Message };
				if (code == Codes.Error)
					answer["Error"] = new JObject { ["Message"] = ex.Message, ["MessageFull"] = ex.ToString() };
			}
			return Json(answer);
		}

		/// <summary>
		/// MapQuest's geocoding: the places of the data file whose text the asked location holds.
		/// </summary>
		static IResult Geocode(HttpContext ctx, Store store)
		{
			string location = ctx.Request.Query["location"];
			var info = new JObject { ["statuscode"] = 0, ["messages"] = new JArray() };
			if (string.IsNullOrWhiteSpace(ctx.Request.Query["key"]))
				info = new JObject { ["statuscode"] = 403, ["messages"] = new JArray("The AppKey submitted with this request is invalid.") };
			var found = string.IsNullOrWhiteSpace(location) || (int)info["statuscode"] != 0 ? Enumerable.Empty<JToken>()
				: store.Places.Where(p => Normal(location).Contains(Normal((string)p["Location"])));
			var result = new JObject
			{
				["providedLocation"] = new JObject { ["location"] = location },
				["locations"] = new JArray(found.Select(p => new JObject { ["latLng"] = new JObject { ["lat"] = p["Lat"], ["lng"] = p["Lng"] } }))
			};
			return Json(new JObject { ["info"] = info, ["results"] = new JArray(result) });
		}

		static string Normal(string s) => new string((s ?? "").ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());

		public static async Task<string> ReadBody(HttpContext ctx)
		{
			using var reader = new StreamReader(ctx.Request.Body);
			return await reader.ReadToEndAsync();
		}

		public static IResult Json(JToken token, int status = 200) =>
			Results.Content(token.ToString(Formatting.None), "application/json", null, status);

		// Reading request fields by name, whatever their case.
		public static string Str(this JObject j, string name) => (string)j.GetValue(name, StringComparison.OrdinalIgnoreCase);

		public static Guid Guid(this JObject j, string name) => System.Guid.TryParse(j.Str(name), out var g) ? g : System.Guid.Empty;

		public static bool Bool(this JObject j, string name) => bool.TryParse(j.Str(name), out var b) && b;

		public static JObject Copy(this StoredDoc d) => (JObject)d.Body.DeepClone();
	}
}
