// Stand-in for the back end's storage (the Couchbase Server bucket behind the Sync Gateway and the
// web API): one in-memory document store per database, loaded from the JSON file named at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ElravanServer
{
	/// <summary>
	/// One stored document: its properties (of the "_" keys only "_attachments", each attachment
	/// inline as the replicator carries blobs: { "@type": "blob", content_type, data (base64) }),
	/// revision and sequence.
	/// </summary>
	public class StoredDoc
	{
		public string Id;
		public JObject Body;
		public int Generation;
		public long Seq;
		public bool Deleted;
		public string Rev => $"{Generation}-{Seq:x}";

		public string[] Channels => (Body["channels"] as JArray)?.Select(c => (string)c).ToArray() ?? Array.Empty<string>();

		/// <summary>
		/// The document as the gateway hands it out: _id, _rev, _deleted and the properties.
		/// </summary>
		public JObject ToGateway()
		{
			var o = new JObject { ["_id"] = Id, ["_rev"] = Rev };
			if (Deleted)
				o["_deleted"] = true;
			foreach (var p in Body.Properties())
				o[p.Name] = p.Value.DeepClone();
			return o;
		}
	}

	/// <summary>
	/// A database of the gateway (core, ebook{volume}, log, ...): documents by id, changes by sequence.
	/// </summary>
	public class StoreDb
	{
		public string Name;
		public long LastSeq;
		public Dictionary<string, StoredDoc> Docs = new Dictionary<string, StoredDoc>();

		public StoredDoc Get(string id) => Docs.TryGetValue(id, out var d) && !d.Deleted ? d : null;

		public IEnumerable<StoredDoc> OfType(string type) => Docs.Values.Where(d => !d.Deleted && (string)d.Body["Type"] == type);

		/// <summary>
		/// Saves the properties of a document (other keys starting with "_" are gateway metadata and dropped)
		/// as its next revision; a deletion keeps the last channels so pulls in them see it.
		/// </summary>
		public StoredDoc Put(string id, JObject body, bool deleted = false)
		{
			if (!Docs.TryGetValue(id, out var d))
				Docs[id] = d = new StoredDoc { Id = id, Body = new JObject() };
			var props = new JObject();
			foreach (var p in body.Properties().Where(p => !p.Name.StartsWith("_") || p.Name == "_attachments"))
				props[p.Name] = p.Value.DeepClone();
			if (deleted)
			{
				if (props["channels"] == null && d.Body["channels"] != null)
					props["channels"] = d.Body["channels"].DeepClone();
			}
			d.Body = props;
			d.Deleted = deleted;
			d.Generation++;
			d.Seq = ++LastSeq;
			return d;
		}

		/// <summary>
		/// A new revision of an unchanged document, as an attachment update makes one.
		/// </summary>
		public void Touch(StoredDoc d)
		{
			d.Generation++;
			d.Seq = ++LastSeq;
		}
	}

	public class Store
	{
		public readonly object Lock = new object();
		public Dictionary<string, StoreDb> Databases = new Dictionary<string, StoreDb>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Sync Gateway accounts: user name to password.</summary>
		public Dictionary<string, string> GatewayUsers = new Dictionary<string, string>();
		/// <summary>CMS content by kind (Texts, Forms, FormSubmissions, Carousels, Libraries, Templates, ValueCategories).</summary>
		public JObject Cms = new JObject();
		/// <summary>Known places for geocoding: { "Location", "Lat", "Lng" }.</summary>
		public JArray Places = new JArray();
		/// <summary>Mail the server "sent" (a plain stand-in: it is only written to the log).</summary>
		public List<string> Outbox = new List<string>();

		public StoreDb Db(string name)
		{
			if (!Databases.TryGetValue(name, out var db))
				Databases[name] = db = new StoreDb { Name = name };
			return db;
		}

		public StoreDb Core => Db("core");

		/// <summary>
		/// The e-book databases, one per volume ("ebook" and the volume letter).
		/// </summary>
		public IEnumerable<StoreDb> EBooks => Databases.Values.Where(d => d.Name.StartsWith("ebook", StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// Data file shape: { "GatewayUsers": {name: password}, "Databases": {name: [doc with _id, ...]},
		/// "Cms": {...}, "Places": [...] }.
		/// </summary>
		public static Store Load(string path)
		{
			var store = new Store();
			var root = JObject.Parse(File.ReadAllText(path));
			foreach (var p in (root["GatewayUsers"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				store.GatewayUsers[p.Name] = (string)p.Value;
			foreach (var p in (root["Databases"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
			{
				var db = store.Db(p.Name);
				foreach (JObject doc in p.Value)
					db.Put((string)doc["_id"] ?? $"{doc["Type"]}~{doc["RowId"]}", doc);
			}
			store.Cms = root["Cms"] as JObject ?? new JObject();
			store.Places = root["Places"] as JArray ?? new JArray();
			return store;
		}

		public void Mail(string from, string to, string subject, string body)
		{
			var text = $"MAIL from {from ?? "(server)"} to {to}: {subject}\n{body}";
			Outbox.Add(text);
			Console.WriteLine(text);
		}
	}
}
