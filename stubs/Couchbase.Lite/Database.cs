// Stand-in for Couchbase Lite 2.x (.NET): Database. A database named N in directory D is the folder
// D/N.cblite2/, holding one JSON file per document ({escaped id}.json:
// {"id","sequence","deleted","pending","properties"}); "pending" marks a local change the
// replicator has not pushed yet, and a deleted document stays as a tombstone until pushed.
// Handles opened on the same folder share one in-memory copy of it. Database.Copy copies such a
// folder (e.g. one unpacked from a zip) under a new name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Couchbase.Lite.Query;

namespace Couchbase.Lite
{
	public sealed class DatabaseConfiguration
	{
		public string Directory { get; set; } = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CouchbaseLite");
	}

	public enum CouchbaseLiteError
	{
		NotFound = 7,
		NotOpen = 12,
	}

	public sealed class CouchbaseLiteException : Exception
	{
		public CouchbaseLiteException(CouchbaseLiteError error, string message) : base(message)
		{
			Error = error;
		}

		public CouchbaseLiteError Error { get; }
	}

	public sealed class ListenerToken
	{
		internal ListenerToken(Delegate handler, string documentId)
		{
			Handler = handler;
			DocumentId = documentId;
		}

		internal Delegate Handler { get; }
		internal string DocumentId { get; }
	}

	public sealed class DocumentChangedEventArgs : EventArgs
	{
		internal DocumentChangedEventArgs(string id, Database db)
		{
			DocumentID = id;
			Database = db;
		}

		public string DocumentID { get; }
		public Database Database { get; }
	}

	public sealed class DatabaseChangedEventArgs : EventArgs
	{
		internal DatabaseChangedEventArgs(IReadOnlyList<string> ids, Database db)
		{
			DocumentIDs = ids;
			Database = db;
		}

		public IReadOnlyList<string> DocumentIDs { get; }
		public Database Database { get; }
	}

	/// <summary>One stored document revision.</summary>
	internal sealed class StoredDoc
	{
		public string Id;
		public long Sequence;
		public bool Deleted;
		public bool Pending;
		public Dictionary<string, object> Properties;
	}

	/// <summary>The shared state of one database folder.</summary>
	internal sealed class Store
	{
		private static readonly Dictionary<string, Store> Open = new Dictionary<string, Store>();

		public readonly string Folder;
		public readonly Dictionary<string, StoredDoc> Docs = new Dictionary<string, StoredDoc>();
		public readonly Dictionary<string, IIndex> Indexes = new Dictionary<string, IIndex>();
		public readonly List<(Database Owner, ListenerToken Token)> Listeners = new List<(Database, ListenerToken)>();
		public long LastSequence;
		private int _handles;

		private Store(string folder)
		{
			Folder = folder;
			Directory.CreateDirectory(folder);
			foreach (var file in Directory.GetFiles(folder, "*.json"))
			{
				using var json = JsonDocument.Parse(File.ReadAllText(file));
				var root = json.RootElement;
				var doc = new StoredDoc
				{
					Id = root.GetProperty("id").GetString(),
					Sequence = root.GetProperty("sequence").GetInt64(),
					Deleted = root.GetProperty("deleted").GetBoolean(),
					Pending = root.GetProperty("pending").GetBoolean(),
					Properties = Values.Read(root.GetProperty("properties")) as Dictionary<string, object> ?? new Dictionary<string, object>(),
				};
				Docs[doc.Id] = doc;
				LastSequence = Math.Max(LastSequence, doc.Sequence);
			}
		}

		public static Store Acquire(string folder)
		{
			lock (Open)
			{
				if (!Open.TryGetValue(folder, out var store))
					Open[folder] = store = new Store(folder);
				store._handles++;
				return store;
			}
		}

		public void Release()
		{
			lock (Open)
			{
				if (--_handles <= 0)
					Open.Remove(Folder);
			}
		}

		public string FileOf(string id) => System.IO.Path.Combine(Folder, Uri.EscapeDataString(id) + ".json");

		/// <summary>Writes a document revision; the caller holds the store's lock.</summary>
		public void Put(string id, Dictionary<string, object> properties, bool deleted, bool pending)
		{
			var doc = new StoredDoc { Id = id, Sequence = ++LastSequence, Deleted = deleted, Pending = pending, Properties = properties };
			Docs[id] = doc;
			Write(doc);
		}

		public void Write(StoredDoc doc)
		{
			var record = new Dictionary<string, object>
			{
				["id"] = doc.Id, ["sequence"] = doc.Sequence, ["deleted"] = doc.Deleted, ["pending"] = doc.Pending, ["properties"] = doc.Properties,
			};
			File.WriteAllText(FileOf(doc.Id), Values.ToJson(record));
		}

		/// <summary>Raises the document and database listeners for changed documents (outside the lock).</summary>
		public void Notify(IReadOnlyList<string> ids)
		{
			if (ids.Count == 0) return;
			List<(Database Owner, ListenerToken Token)> listeners;
			lock (this)
				listeners = Listeners.ToList();
			foreach (var (owner, token) in listeners)
			{
				if (token.DocumentId == null)
					((EventHandler<DatabaseChangedEventArgs>)token.Handler)(owner, new DatabaseChangedEventArgs(ids, owner));
				else if (ids.Contains(token.DocumentId))
					((EventHandler<DocumentChangedEventArgs>)token.Handler)(owner, new DocumentChangedEventArgs(token.DocumentId, owner));
			}
		}

		/// <summary>Raises them after the saving call has returned, as Couchbase Lite does: posted to the
		/// caller's synchronization context (the phone's main-thread loop) when it has one, else run as a task.</summary>
		public void NotifyLater(IReadOnlyList<string> ids)
		{
			var context = SynchronizationContext.Current;
			if (context != null)
				context.Post(_ => Notify(ids), null);
			else
				Task.Run(() => Notify(ids));
		}

		public static void Forget(string folder)
		{
			lock (Open)
				Open.Remove(folder);
		}
	}

	public sealed class Database : IDisposable
	{
		private Store _store;

		public Database(string name, DatabaseConfiguration configuration = null)
		{
			Name = name;
			Config = configuration ?? new DatabaseConfiguration();
			_store = Store.Acquire(FolderOf(name, Config));
		}

		private static string FolderOf(string name, DatabaseConfiguration config) =>
			System.IO.Path.GetFullPath(System.IO.Path.Combine(config.Directory, name + ".cblite2"));

		public string Name { get; }

		public DatabaseConfiguration Config { get; }

		/// <summary>The database folder, with a trailing separator; null once closed.</summary>
		public string Path => _store == null ? null : _store.Folder + System.IO.Path.DirectorySeparatorChar;

		internal Store Store => _store ?? throw new CouchbaseLiteException(CouchbaseLiteError.NotOpen, "The database is closed.");

		public Document GetDocument(string id)
		{
			lock (Store)
			{
				if (id == null || !Store.Docs.TryGetValue(id, out var doc) || doc.Deleted)
					return null;
				return new Document(id, (Dictionary<string, object>)Values.Normalize(doc.Properties));
			}
		}

		public void Save(MutableDocument document)
		{
			lock (Store)
				Store.Put(document.Id, (Dictionary<string, object>)Values.Normalize(document.Data), false, true);
			Store.NotifyLater(new[] { document.Id });
		}

		public void Delete(Document document)
		{
			lock (Store)
			{
				if (!Store.Docs.TryGetValue(document.Id, out var doc) || doc.Deleted)
					throw new CouchbaseLiteException(CouchbaseLiteError.NotFound, $"Document {document.Id} not found.");
				Store.Put(document.Id, new Dictionary<string, object>(), true, true);
			}
			Store.NotifyLater(new[] { document.Id });
		}

		/// <summary>Closes the database and deletes its folder.</summary>
		public void Delete()
		{
			var folder = Store.Folder;
			Close();
			Store.Forget(folder);
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		public void CreateIndex(string name, IIndex index)
		{
			lock (Store)
				Store.Indexes[name] = index;
		}

		public ListenerToken AddChangeListener(EventHandler<DatabaseChangedEventArgs> handler) => AddListener(handler, null);

		public ListenerToken AddDocumentChangeListener(string id, EventHandler<DocumentChangedEventArgs> handler) =>
			AddListener(handler, id ?? throw new ArgumentNullException(nameof(id)));

		private ListenerToken AddListener(Delegate handler, string documentId)
		{
			var token = new ListenerToken(handler, documentId);
			lock (Store)
				Store.Listeners.Add((this, token));
			return token;
		}

		public void RemoveChangeListener(ListenerToken token)
		{
			if (_store == null) return;
			lock (_store)
				_store.Listeners.RemoveAll(l => l.Token == token);
		}

		public void Close()
		{
			if (_store == null) return;
			lock (_store)
				_store.Listeners.RemoveAll(l => l.Owner == this);
			_store.Release();
			_store = null;
		}

		public void Dispose() => Close();

		/// <summary>Copies the database folder at path to a database of the given name.</summary>
		public static void Copy(string path, string name, DatabaseConfiguration config)
		{
			var source = System.IO.Path.GetFullPath(path);
			var target = FolderOf(name, config ?? new DatabaseConfiguration());
			Directory.CreateDirectory(target);
			foreach (var file in Directory.GetFiles(source))
				File.Copy(file, System.IO.Path.Combine(target, System.IO.Path.GetFileName(file)), true);
			Store.Forget(target);
		}

		/// <summary>Stored documents in sequence order, including tombstones (for queries and sync).</summary>
		internal List<StoredDoc> Snapshot()
		{
			lock (Store)
				return Store.Docs.Values.OrderBy(d => d.Sequence).ToList();
		}
	}
}
