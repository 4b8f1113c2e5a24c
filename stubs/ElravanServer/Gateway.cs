// Stand-in for the Couchbase Sync Gateway (public REST port 4984): the routes the Couchbase.Lite
// stand-in's Replicator syncs through and the blob routes 003 DatabaseBase calls itself.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace ElravanServer
{
	public static class Gateway
	{
		public static void Map(WebApplication app, Store store)
		{
			app.MapGet("/{db}/", (HttpContext ctx, string db) => Authorized(ctx, store, () =>
			{
				var d = store.Db(db);
				return Program.Json(new JObject { ["db_name"] = d.Name, ["update_seq"] = d.LastSeq });
			}));

			// Pull: the documents in the asked channels changed after "since", oldest first.
			app.MapGet("/{db}/_changes", (HttpContext ctx, string db) => Authorized(ctx, store, () =>
			{
				long.TryParse(ctx.Request.Query["since"], out var since);
				var channels = ((string)ctx.Request.Query["channels"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				var d = store.Db(db);
				var results = new JArray(d.Docs.Values
					.Where(x => x.Seq > since && (channels.Length == 0 || x.Channels.Intersect(channels).Any()))
					.OrderBy(x => x.Seq)
					.Select(x => x.ToGateway()));
				return Program.Json(new JObject { ["results"] = results, ["last_seq"] = d.LastSeq });
			}));

			// Push: each document saved as its next revision, or deleted.
			app.MapPost("/{db}/_bulk_docs", async (HttpContext ctx, string db) =>
			{
				var body = JObject.Parse(await Program.ReadBody(ctx));
				return Authorized(ctx, store, () =>
				{
					var d = store.Db(db);
					var saved = new JArray();
					foreach (JObject doc in body["docs"] ?? new JArray())
					{
						var stored = d.Put((string)doc["_id"], doc, (bool?)doc["_deleted"] ?? false);
						saved.Add(new JObject { ["id"] = stored.Id, ["rev"] = stored.Rev });
					}
					Console.WriteLine($"sync: {saved.Count} document(s) pushed to {db}");
					return Program.Json(saved, 201);
				});
			});

			app.MapGet("/{db}/{docid}", (HttpContext ctx, string db, string docid) => Authorized(ctx, store, () =>
			{
				var doc = store.Db(db).Get(docid);
				return doc == null ? Results.NotFound() : Program.Json(doc.ToGateway());
			}));

			app.MapGet("/{db}/{docid}/{attachment}", (HttpContext ctx, string db, string docid, string attachment) => Authorized(ctx, store, () =>
			{
				var doc = store.Db(db).Get(docid);
				// "blob_/Prop" is the attachment of that name, else the blob the app keeps in property Prop.
				var name = Uri.UnescapeDataString(attachment);
				var blob = doc?.Body["_attachments"]?[name] ?? (name.StartsWith("blob_/") ? doc?.Body[name.Substring(6)] : null);
				if (blob?["data"] == null)
					return Results.NotFound();
				return Results.Bytes(Convert.FromBase64String((string)blob["data"]), (string)blob["content_type"] ?? "application/octet-stream");
			}));

			// An attachment is accepted only on the document's current revision, as the gateway does.
			app.MapPut("/{db}/{docid}/{attachment}", async (HttpContext ctx, string db, string docid, string attachment) =>
			{
				var ms = new MemoryStream();
				await ctx.Request.Body.CopyToAsync(ms);
				return Authorized(ctx, store, () =>
				{
					var d = store.Db(db);
					var doc = d.Get(docid);
					if (doc == null)
						return Results.NotFound();
					if (ctx.Request.Query["rev"] != doc.Rev)
						return Results.Conflict();
					var attachments = (JObject)(doc.Body["_attachments"] ??= new JObject());
					attachments[Uri.UnescapeDataString(attachment)] = new JObject { ["@type"] = "blob", ["content_type"] = ctx.Request.ContentType, ["data"] = Convert.ToBase64String(ms.ToArray()) };
					d.Touch(doc);
					return Program.Json(new JObject { ["id"] = doc.Id, ["rev"] = doc.Rev, ["ok"] = true }, 201);
				});
			});
		}

		/// <summary>
		/// Basic auth against the gateway accounts of the data file, or a user of the store.
		/// </summary>
		static IResult Authorized(HttpContext ctx, Store store, Func<IResult> action)
		{
			string header = ctx.Request.Headers.Authorization;
			string name = null, password = null;
			if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
					var colon = pair.IndexOf(':');
					if (colon > 0) { name = pair.Substring(0, colon); password = pair.Substring(colon + 1); }
				}
				catch (FormatException) { }
			}
			lock (store.Lock)
			{
				var ok = name != null && ((store.GatewayUsers.TryGetValue(name, out var pw) && pw == password)
					|| Member.CheckPassword(Member.FindUser(store, name), password));
				return ok ? action() : Results.Unauthorized();
			}
		}
	}
}
