// Stand-in for Couchbase Lite 2.x (.NET): the replicator (Couchbase.Lite.Sync), syncing over plain
// HTTP with the stand-in Sync Gateway of stubs/ElravanServer.
//
// Protocol. Base = the endpoint URL (ws://host:port/db -> http://host:port/db, wss -> https),
// without a trailing slash. With a BasicAuthenticator every request carries
// "Authorization: Basic base64(user:password)".
//   push: POST {base}/_bulk_docs  body {"docs":[{"_id":id, "_deleted":true (deletions only), ...properties}]}
//         -> any 2xx. Sent: the documents changed locally and not pushed yet (deletions included).
//   pull: GET  {base}/_changes?since=N[&channels=a,b]  (query values URL-encoded: a%2Cb)
//         -> {"results":[{"_id":id, "_deleted":true?, ...properties}], "last_seq":M}
//         N is the last_seq of the previous pull (0 the first time; kept in the database folder,
//         file "_checkpoint.<hash of base>"). The server returns the documents changed after N,
//         filtered to the given channels (a document's "channels" property) when channels are
//         given. A pulled document replaces the local one unless that has an unpushed change.
// Blobs travel inline in the JSON: {"@type":"blob","content_type":"image/png","data":base64}.
// A run: Connecting (from Start on) -> Busy (Progress = documents done / to do) -> Stopped (one-shot) or Idle
// (continuous: runs again every 2 s, at once after a local change). When nothing answers, the
// status is Offline with the Error (continuous keeps retrying) or Stopped with it (one-shot); an
// HTTP error (e.g. 401) stops it with the Error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Couchbase.Lite.Sync
{
	public enum ReplicatorType
	{
		PushAndPull,
		Push,
		Pull,
	}

	public enum ReplicatorActivityLevel
	{
		Stopped,
		Offline,
		Connecting,
		Idle,
		Busy,
	}

	public struct ReplicatorProgress
	{
		public ulong Completed { get; internal set; }
		public ulong Total { get; internal set; }
	}

	public struct ReplicatorStatus
	{
		public ReplicatorActivityLevel Activity { get; internal set; }
		public ReplicatorProgress Progress { get; internal set; }
		public Exception Error { get; internal set; }
	}

	public sealed class ReplicatorStatusChangedEventArgs : EventArgs
	{
		internal ReplicatorStatusChangedEventArgs(ReplicatorStatus status) => Status = status;

		public ReplicatorStatus Status { get; }
	}

	public interface IEndpoint
	{
	}

	public sealed class URLEndpoint : IEndpoint
	{
		public URLEndpoint(Uri url) => Url = url ?? throw new ArgumentNullException(nameof(url));

		public Uri Url { get; }
	}

	public abstract class Authenticator
	{
		internal abstract void Authenticate(HttpRequestHeaders headers);
	}

	public sealed class BasicAuthenticator : Authenticator
	{
		public BasicAuthenticator(string username, string password)
		{
			Username = username;
			Password = password;
		}

		public string Username { get; }
		public string Password { get; }

		internal override void Authenticate(HttpRequestHeaders headers) =>
			headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password)));
	}

	public sealed class ReplicatorConfiguration
	{
		public ReplicatorConfiguration(Database database, IEndpoint target)
		{
			Database = database;
			Target = target;
		}

		public Database Database { get; }
		public IEndpoint Target { get; }
		public bool Continuous { get; set; }
		public ReplicatorType ReplicatorType { get; set; } = ReplicatorType.PushAndPull;
		public IList<string> Channels { get; set; }
		public Authenticator Authenticator { get; set; }
	}

	public sealed class Replicator : IDisposable
	{
		private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private readonly List<ListenerToken> _listeners = new List<ListenerToken>();
		private readonly SemaphoreSlim _wake = new SemaphoreSlim(0);
		private readonly string _base;
		private CancellationTokenSource _cancel;
		private ListenerToken _dbToken;

		public Replicator(ReplicatorConfiguration config)
		{
			Config = config;
			var uri = new UriBuilder(((URLEndpoint)config.Target).Url);
			uri.Scheme = uri.Scheme == "wss" ? "https" : uri.Scheme == "ws" ? "http" : uri.Scheme;
			_base = uri.Uri.ToString().TrimEnd('/');
		}

		public ReplicatorConfiguration Config { get; }

		public ReplicatorStatus Status { get; private set; }

		public ListenerToken AddChangeListener(EventHandler<ReplicatorStatusChangedEventArgs> handler)
		{
			var token = new ListenerToken(handler, null);
			lock (_listeners)
				_listeners.Add(token);
			return token;
		}

		public void RemoveChangeListener(ListenerToken token)
		{
			lock (_listeners)
				_listeners.Remove(token);
		}

		public void Start()
		{
			if (_cancel != null) return;
			_cancel = new CancellationTokenSource();
			if (Config.Continuous)
				_dbToken = Config.Database.AddChangeListener((s, e) => _wake.Release());
			var token = _cancel.Token;
			SetStatus(ReplicatorActivityLevel.Connecting);
			Task.Run(() => RunAsync(token));
		}

		public void Stop()
		{
			var cancel = _cancel;
			if (cancel == null) return;
			_cancel = null;
			cancel.Cancel();
			if (_dbToken != null)
				Config.Database.RemoveChangeListener(_dbToken);
			SetStatus(ReplicatorActivityLevel.Stopped, null, Status.Progress);
		}

		public void Dispose() => Stop();

		private void SetStatus(ReplicatorActivityLevel activity, Exception error = null, ReplicatorProgress progress = default)
		{
			Status = new ReplicatorStatus { Activity = activity, Error = error, Progress = progress };
			List<ListenerToken> listeners;
			lock (_listeners)
				listeners = _listeners.ToList();
			foreach (var l in listeners)
				((EventHandler<ReplicatorStatusChangedEventArgs>)l.Handler)(this, new ReplicatorStatusChangedEventArgs(Status));
		}

		private async Task RunAsync(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				ReplicatorActivityLevel next;
				Exception error = null;
				try
				{
					await SyncOnceAsync(token);
					next = Config.Continuous ? ReplicatorActivityLevel.Idle : ReplicatorActivityLevel.Stopped;
				}
				catch (Exception ex) when (!token.IsCancellationRequested)
				{
					error = ex;
					next = ex is HttpRequestException { StatusCode: not null } || !Config.Continuous
						? ReplicatorActivityLevel.Stopped : ReplicatorActivityLevel.Offline;
				}
				catch (Exception)
				{
					return;
				}
				if (token.IsCancellationRequested) return;
				if (next == ReplicatorActivityLevel.Stopped)
					_cancel = null;
				SetStatus(next, error, Status.Progress);
				if (next == ReplicatorActivityLevel.Stopped) return;
				try
				{
					await _wake.WaitAsync(TimeSpan.FromSeconds(2), token);
				}
				catch (OperationCanceledException)
				{
					return;
				}
			}
		}

		private HttpRequestMessage Request(HttpMethod method, string url)
		{
			var request = new HttpRequestMessage(method, url);
			Config.Authenticator?.Authenticate(request.Headers);
			return request;
		}

		private async Task SyncOnceAsync(CancellationToken token)
		{
			var db = Config.Database;
			var push = Config.ReplicatorType != ReplicatorType.Pull
				? db.Snapshot().Where(d => d.Pending).ToList() : new List<StoredDoc>();
			ulong done = 0, total = (ulong)push.Count;

			if (push.Count > 0)
			{
				SetStatus(ReplicatorActivityLevel.Busy, null, new ReplicatorProgress { Completed = 0, Total = total });
				var body = new Dictionary<string, object> { ["docs"] = push.Select(ToWire).Cast<object>().ToList() };
				var request = Request(HttpMethod.Post, _base + "/_bulk_docs");
				request.Content = new StringContent(Values.ToJson(body), Encoding.UTF8, "application/json");
				(await Http.SendAsync(request, token)).EnsureSuccessStatusCode();
				lock (db.Store)
				{
					foreach (var sent in push)
					{
						// A document changed again while it was sent stays pending.
						if (!db.Store.Docs.TryGetValue(sent.Id, out var current) || current.Sequence != sent.Sequence) continue;
						if (current.Deleted)
						{
							db.Store.Docs.Remove(current.Id);
							File.Delete(db.Store.FileOf(current.Id));
						}
						else
						{
							current.Pending = false;
							db.Store.Write(current);
						}
					}
				}
				done = total;
				SetStatus(ReplicatorActivityLevel.Busy, null, new ReplicatorProgress { Completed = done, Total = total });
			}

			if (Config.ReplicatorType == ReplicatorType.Push) return;

			var checkpoint = Path.Combine(db.Store.Folder, "_checkpoint." + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(_base))));
			var since = File.Exists(checkpoint) ? File.ReadAllText(checkpoint).Trim() : "0";
			var url = $"{_base}/_changes?since={Uri.EscapeDataString(since)}";
			if (Config.Channels?.Count > 0)
				url += "&channels=" + Uri.EscapeDataString(string.Join(",", Config.Channels));
			var response = await Http.SendAsync(Request(HttpMethod.Get, url), token);
			response.EnsureSuccessStatusCode();
			using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync(token));
			var results = json.RootElement.GetProperty("results").EnumerateArray().Select(Values.Read).Cast<Dictionary<string, object>>().ToList();
			if (results.Count > 0)
			{
				total += (ulong)results.Count;
				SetStatus(ReplicatorActivityLevel.Busy, null, new ReplicatorProgress { Completed = done, Total = total });
			}
			var changed = new List<string>();
			lock (db.Store)
			{
				foreach (var remote in results)
				{
					var id = (string)remote["_id"];
					var deleted = remote.TryGetValue("_deleted", out var del) && Values.ToBool(del);
					remote.Remove("_id");
					remote.Remove("_deleted");
					remote.Remove("_rev");
					db.Store.Docs.TryGetValue(id, out var local);
					if (local == null ? deleted : local.Pending || (local.Deleted == deleted && Values.ToJson(local.Properties) == Values.ToJson(remote)))
						continue;
					db.Store.Put(id, deleted ? new Dictionary<string, object>() : remote, deleted, false);
					changed.Add(id);
				}
				File.WriteAllText(checkpoint, json.RootElement.GetProperty("last_seq").ToString());
			}
			db.Store.Notify(changed);
			if (results.Count > 0)
				SetStatus(ReplicatorActivityLevel.Busy, null, new ReplicatorProgress { Completed = total, Total = total });
		}

		private static Dictionary<string, object> ToWire(StoredDoc doc)
		{
			var wire = new Dictionary<string, object> { ["_id"] = doc.Id };
			if (doc.Deleted)
				wire["_deleted"] = true;
			foreach (var kv in doc.Properties)
				wire[kv.Key] = kv.Value;
			return wire;
		}
	}
}
