/*
 * Wraps one database that works against either a Couchbase Server bucket collection or a local
 * Couchbase Lite database synced by a replicator, chosen per call by the Manager's UseServer and
 * UseMobile flags. OpenAsync creates the local database, lets the subclass set it up and, if
 * enabled, starts a replicator whose status events drive the bindable busy, activity and progress
 * properties. Close is deferred while the replicator is busy: IsClosePending is set, and the
 * change listener later stops the replicator and calls CloseDatabase once it reports Stopped. Each
 * document operation has a sync and an async form that call each other. The sync form blocks on
 * the async one in server mode, and the async form falls back to the sync one in local mode. Blob
 * helpers talk to Sync Gateway over HTTP.
 */
using Couchbase;
using Couchbase.Core.Exceptions.KeyValue;
using Couchbase.Diagnostics;
using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;
using DorvaLix.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.ComponentModel;

namespace DorvaLix.Couchbase
{
	/// <summary>
	/// Subclasses supply the database, gateway and bucket names, the replicator configuration and
	/// the local setup step.
	/// </summary>
	public abstract class DatabaseBase : BindableBase
	{
		#region Public Abstract Properties

		public abstract string DatabaseName { get; }

		public abstract string SyncGatewayName { get; }

		public abstract string BucketName { get; }

		#endregion Public Abstract Properties

		#region Public Properties

		/// <summary>
		/// Read only by OpenAsync, so changing it after opening has no effect until StartReplicator
		/// or RestartReplicator is called.
		/// </summary>
		public bool AutoStartReplicator { get; set; } = true;

		#endregion Public Properties

		#region Protected Constructors

		/// <summary>
		/// The manager supplies the server URI, cluster, mode flags, Sync Gateway HTTP client and
		/// error handler used throughout.
		/// </summary>
		protected DatabaseBase(DatabaseManager manager)
		{
			Manager = manager;
		}

		#endregion Protected Constructors

		#region Protected Abstract Methods

		/// <summary>
		/// May return null; every caller then leaves the replicator uncreated or unchanged instead
		/// of failing.
		/// </summary>
		protected abstract ReplicatorConfiguration GetReplicatorConfiguration();

		/// <summary>
		/// Called by OpenAsync after Database is assigned and before any replicator is created.
		/// </summary>
		protected abstract void SetupDatabase();

		#endregion Protected Abstract Methods

		#region Public Properties
		
		/// <summary>
		/// A Description attribute on the concrete subclass takes precedence; otherwise
		/// DatabaseName is shown.
		/// </summary>
		public string DisplayName
		{
			get
			{
				DescriptionAttribute name = GetType().GetCustomAttribute<DescriptionAttribute>();
				if (name != null) { return name.Description; }
				return DatabaseName;
			}
		}

		public Replicator Replicator { get; protected set; }

		private ReplicatorActivityLevel _activityLevel;
		public ReplicatorActivityLevel ActivityLevel
		{
			get => _activityLevel;
			set => SetProperty(ref _activityLevel, value);
		}

		private bool _isDatabaseOpen;
		public bool IsDatabaseOpen
		{
			get => _isDatabaseOpen;
			set => SetProperty(ref _isDatabaseOpen, value);
		}

		private bool _dbClosePending;
		public bool IsClosePending
		{
			get => _dbClosePending;
			set => SetProperty(ref _dbClosePending, value);
		}

		public ICouchbaseCollection Collection { get; protected set; }

		/// <summary>
		/// Token for the listener on the current Replicator; each path that replaces or disposes
		/// the replicator removes it first so the old instance stops calling
		/// ReplicationChangeListener.
		/// </summary>
		private ListenerToken _replicatorToken;

		private ulong _totalBytes;
		public ulong TotalBytes
		{
			get => _totalBytes;
			set => SetProperty(ref _totalBytes, value);
		}

		private ulong _downloadedBytes;
		public ulong DownloadedBytes
		{
			get => _downloadedBytes;
			set => SetProperty(ref _downloadedBytes, value);
		}

		public DatabaseManager Manager { get; protected set; }

		public Database Database { get; protected set; }

		public IBucket Bucket { get; set; }

		private Uri _syncGatewayUri;
		public Uri SyncGatewayUri
		{
			get
			{
				if (_syncGatewayUri == null)
				{
					_syncGatewayUri = new Uri($"http://{Manager.ServerUri.Host}:{Manager.ServerUri.Port}/{SyncGatewayName}");
				}
				return _syncGatewayUri;
			}
		}

		/// <summary>
		/// Both Busy and Connecting count as busy, and a missing replicator counts as idle.
		/// </summary>
		public bool IsReplicatorBusy
		{
			get
			{
				if (Replicator == null) { return false; }
				ReplicatorActivityLevel current = Replicator.Status.Activity;
				if(current == ReplicatorActivityLevel.Busy || current== ReplicatorActivityLevel.Connecting)
				{
					return true;
				}
				return false;
			}
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Does all its work synchronously and returns a completed task. A second call while the
		/// database is open returns at once.
		/// </summary>
		public virtual async Task OpenAsync(string pathName)
		{
			if (IsDatabaseOpen) { return; }
			// Sets the field directly, so no change notification is raised until IsClosePending is
			// assigned below.
			_dbClosePending = false;
			BusyMessage = "Initializing";
			if (string.IsNullOrWhiteSpace(pathName))
			{
				throw new ArgumentException($"Please provide a valid directory name.", nameof(pathName));
			}
			DatabaseConfiguration config = new DatabaseConfiguration()
			{
				Directory = pathName
			};
			Database = new Database($"{DatabaseName}", config);
			SetupDatabase();
			if (AutoStartReplicator)
			{
				ReplicatorConfiguration repConfig = GetReplicatorConfiguration();
				if (repConfig != null)
				{
					Replicator = new Replicator(repConfig);
					// The listener is attached before Start so the first status change is not
					// missed.
					_replicatorToken = Replicator.AddChangeListener(ReplicationChangeListener);
					Replicator.Start();
				}
			}
			BusyMessage = "Open";
			IsClosePending = false;
			IsDatabaseOpen = true;
			OpenChanged?.Invoke(this, EventArgs.Empty);
			await Task.CompletedTask;
		}

		/// <summary>
		/// Independent of OpenAsync and used in server mode. It must finish before server-mode
		/// reads, writes and existence checks, which use Collection, and before pings, which need
		/// Bucket.
		/// </summary>
		public virtual async Task OpenForServerAsync()
		{
			Bucket = await Manager.TheCluster.BucketAsync(BucketName).ConfigureAwait(false);
			Collection = await Bucket.DefaultCollectionAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// forceStop disposes any current replicator and forces a fresh configuration. Otherwise it
		/// acts only when there is no replicator or it is Stopped. With resetConfig false and no
		/// replicator, nothing starts.
		/// </summary>
		public virtual void StartReplicator(bool resetConfig = false, bool forceStop = false)
		{
			if (Replicator != null && forceStop)
			{
				Replicator.RemoveChangeListener(_replicatorToken);
				Replicator.Dispose();
				Replicator = null;
				resetConfig = true;
			}
			if (Replicator == null || Replicator.Status.Activity == ReplicatorActivityLevel.Stopped)
			{
				if (resetConfig)
				{
					// Covers a stopped replicator being replaced: its listener is detached before
					// the new one is assigned.
					Replicator?.RemoveChangeListener(_replicatorToken);
					ReplicatorConfiguration repConfig = GetReplicatorConfiguration();
					if (repConfig != null)
					{
						Replicator = new Replicator(repConfig);
						_replicatorToken = Replicator.AddChangeListener(ReplicationChangeListener);
					}
				}
				Replicator?.Start();
			}
		}

		/// <summary>
		/// forceStop takes effect only while the replicator is Busy or Connecting. In that case a
		/// deferred close is completed here, because the disposed replicator leaves no listener to
		/// do it. Otherwise only a stop is requested, and the listener sees the resulting Stopped
		/// status.
		/// </summary>
		public virtual void StopReplicator(bool forceStop = false)
		{
			if (Replicator != null)
			{
				if (IsReplicatorBusy && forceStop)
				{
					Replicator.Stop();
					Replicator.RemoveChangeListener(_replicatorToken);
					Replicator.Dispose();
					Replicator = null;
					if (IsClosePending) { IsClosePending = false; CloseDatabase(); }
					return;
				}
				if (Replicator.Status.Activity != ReplicatorActivityLevel.Stopped)
				{
					Replicator.Stop();
				}
			}
		}

		/// <summary>
		/// Always stops and rebuilds an existing replicator. resetConfig is used only when no
		/// replicator exists yet and StartReplicator takes over.
		/// </summary>
		public virtual void RestartReplicator(bool resetConfig = true)
		{
			if (Replicator == null)
			{
				StartReplicator(resetConfig, false);
				return;
			}
			Replicator.RemoveChangeListener(_replicatorToken);
			Replicator.Stop();
			ReplicatorConfiguration repConfig = GetReplicatorConfiguration();

			if(repConfig != null)
			{
				Replicator = new Replicator(repConfig);
				_replicatorToken = Replicator.AddChangeListener(ReplicationChangeListener);
			}
			Replicator?.Start();
		}

		/// <summary>
		/// Errors go to Manager.CallErrorHandler first. If it returns true, the whole status update
		/// is dropped, including the activity level.
		/// </summary>
		protected virtual void ReplicationChangeListener(object sender, ReplicatorStatusChangedEventArgs args)
		{
			
			if (args.Status.Error  != null)
			{
				if (Manager.CallErrorHandler(this, args.Status.Error))
				{
					return;
				}
			}

			ActivityLevel = args.Status.Activity;
			switch (args.Status.Activity)
			{
				case ReplicatorActivityLevel.Busy:
					IsBusy = true;
					// Total and completed counts are copied on every Busy update and also raised
					// through DownloadProgress.
					TotalBytes = args.Status.Progress.Total;
					DownloadedBytes = args.Status.Progress.Completed;
					DownloadProgress?.Invoke(this, new DownloadProgressEventArgs()
					{
						BytesReceived = args.Status.Progress.Completed,
						TotalBytes = args.Status.Progress.Total
					});
					BusyMessage = IsClosePending ? "Stopping Replicator" : "Busy";
					break;
				case ReplicatorActivityLevel.Connecting:
					IsBusy = true;
					BusyMessage = "Connecting";
					break;
				case ReplicatorActivityLevel.Idle:
					IsBusy = false;
					BusyMessage = "Idle";
					break;
				case ReplicatorActivityLevel.Offline:
					IsBusy = false;
					BusyMessage = "Offline";
					break;
				case ReplicatorActivityLevel.Stopped:
					IsBusy = false;
					BusyMessage = "Stopped";
					break;
			}
			// Completes a deferred close in two steps. An Idle or Offline status triggers Stop,
			// and the Stopped event that follows reaches the else branch and closes the database.
			if(!IsBusy && IsClosePending && Database != null)
			{
				if (Replicator.Status.Activity != ReplicatorActivityLevel.Stopped)
				{
					Replicator.Stop();
				}
				else
				{
					CloseDatabase();
				}
			}
		}

		/// <summary>
		/// The flag is kept in a field so a deferred close can still delete the database. A close
		/// is deferred only while IsBusy is set, which happens during Busy or Connecting updates.
		/// </summary>
		public virtual void Close(bool deleteOnClose = false)
		{
			_deleteOnClose = deleteOnClose;
			if(Replicator != null && IsBusy)
			{
				BusyMessage = "Stopping Replicator";
				IsClosePending = true;
				return;
			}
			if(Database != null)
			{
				CloseDatabase();
			}
		}

		private bool _deleteOnClose;
		/// <summary>
		/// Assumes Database is not null. The replicator is disposed here only on the deferred path;
		/// a direct Close leaves it in place.
		/// </summary>
		private void CloseDatabase()
		{
			BusyMessage = "Closing";
			if (IsClosePending && Replicator != null)
			{
				Replicator.RemoveChangeListener(_replicatorToken);
				Replicator.Dispose();
				Replicator = null;
				IsClosePending = false;
			}
			Database.Close();
			BusyMessage = "Closed";
			IsDatabaseOpen = false;
			OpenChanged?.Invoke(this, EventArgs.Empty);
			// Delete runs after Close and before Dispose. On the deferred path IsClosePending has
			// already been cleared above, so deletion still happens.
			if (_deleteOnClose && !IsClosePending)
			{
				Database.Delete();
				_deleteOnClose = false;
			}
			Database.Dispose();
			Database = null;
		}

		public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

		/// <summary>
		/// Returns false unless server mode is on and OpenForServerAsync has set Bucket.
		/// </summary>
		public bool IsServerAvailable
		{
			get
			{
				if (Manager.UseServer && Bucket != null)
				{	
					// Blocks the caller on the ping; Task.Run keeps the await off the caller's
					// synchronization context. Any service endpoint reporting Ok counts as reachable.
					IPingReport rpt = Task.Run<IPingReport>(() =>
					{
						return Bucket.PingAsync(ServiceType.KeyValue, ServiceType.Analytics);
					}).Result;
					return IsAnyServiceOk(rpt);
				}
				return false;
			}
		}

		/// <summary>
		/// Flattens the per-service endpoint lists. A report with null Services counts as
		/// unreachable.
		/// </summary>
		static bool IsAnyServiceOk(IPingReport rpt) =>
			rpt.Services != null && rpt.Services.Values.SelectMany(s => s).Any(e => e.State == ServiceState.Ok);

		/// <summary>
		/// Same check as IsServerAvailable without blocking the caller.
		/// </summary>
		public async Task<bool> IsServerAvailableAsync()
		{
			if (Manager.UseServer && Bucket != null)
			{
				IPingReport rpt = await Bucket.PingAsync(ServiceType.KeyValue, ServiceType.Analytics).ConfigureAwait(false);
				return IsAnyServiceOk(rpt);
			}
			return false;
		}

		/// <summary>
		/// Server is preferred over mobile. With pingServer set, an unreachable server falls
		/// through. For example, with UseServer and UseMobile both true and a failed ping, the
		/// result is Mobile; with UseMobile false it is None.
		/// </summary>
		public QuerySources GetQuerySource(bool pingServer = false)
		{
			if (Manager.UseServer)
			{
				if (pingServer)
				{
					if (IsServerAvailable)
					{
						return QuerySources.Server;
					}
				}
				else
				{
					return QuerySources.Server;
				}
			}
			if (Manager.UseMobile)
			{
				return QuerySources.Mobile;
			}
			return QuerySources.None;
		}

		/// <summary>
		/// A blank id returns null before any storage is touched, and a missing server document
		/// returns null. Other server exceptions propagate.
		/// </summary>
		public virtual async Task<T> GetAsync<T>(string id, GetOptions options = null) where T : DocumentBase, new()
		{
			if (string.IsNullOrWhiteSpace(id)) { return default(T); }
			if (Manager.UseServer)
			{
				try
				{
					IGetResult getResult = await Collection.GetAsync(id, options).ConfigureAwait(false);
					return getResult.ContentAs<T>();
				}
				catch (DocumentNotFoundException)
				{
					return default(T);
				}
			}
			return Get<T>(id, options);
		}

		/// <summary>
		/// In local mode the id goes straight to GetDocument. A closed database (null Database) or
		/// a missing document yields null.
		/// </summary>
		public T Get<T>(string id, GetOptions options = null) where T : DocumentBase, new()
		{
			if (Manager.UseServer)
			{
				return GetAsync<T>(id, options).GetAwaiter().GetResult();
			}
			Document doc = Database?.GetDocument(id);
			if (doc != null)
			{
				T result = new T();
				result.FromDocument(doc, this);
				return result;
			}
			return default(T);
		}

		/// <summary>
		/// In server mode the owner is assigned after deserialization. In local mode GetOwned
		/// passes it to the constructor.
		/// </summary>
		public virtual async Task<T> GetOwnedAsync<T, O>(string id, O owner, GetOptions options = null) where T : DocumentBaseOwned<O>, new() where O : DocumentBase
		{
			T doc = default(T);
			if (Manager.UseServer)
			{
				doc = await GetAsync<T>(id, options).ConfigureAwait(false);
				if (doc != null)
				{
					doc.Owner = owner;
				}
				return doc;
			}
			return GetOwned<T, O>(id, owner, options);
		}

		public virtual T GetOwned<T, O>(string id, O owner, GetOptions options = null) where T : DocumentBaseOwned<O>, new() where O : DocumentBase
		{
			if (Manager.UseServer)
			{
				return GetOwnedAsync<T,O>(id, owner, options).GetAwaiter().GetResult();
			}
			T result = default(T);
			Document doc = Database?.GetDocument(id);
			if (doc != null)
			{
				// Requires a public constructor whose only parameter is of type O. The exception
				// is thrown only when the document exists.
				ConstructorInfo ctorInfo = typeof(T).GetConstructor(new[] { typeof(O) });
				if (ctorInfo == null) { throw new Exception("No owner-based constructor found."); }

				result = (T)ctorInfo.Invoke(new object[] { owner });
				result.FromDocument(doc, this);
			}
			return result;
		}

		/// <summary>
		/// Upserts by document.Id and returns true unless the call throws. Relations are saved only
		/// on the local path in Save.
		/// </summary>
		public virtual async Task<bool> SaveAsync<T>(T document, UpsertOptions options = null) where T : DocumentBase
		{
			if (document == null) { return false; }
			if (Manager.UseServer)
			{
				IMutationResult mr = await Collection.UpsertAsync<T>(document.Id, document, options).ConfigureAwait(false);
				return true;
			}
			return Save(document, options);
		}

		public virtual bool Save<T>(T document, UpsertOptions options = null) where T : DocumentBase
		{
			if (Manager.UseServer)
			{
				return SaveAsync<T>(document, options).GetAwaiter().GetResult();
			}
			// Returns false when the local database is closed or the document is null.
			if (Database == null || document == null) { return false; }
			Database.Save(document.ToDocument());
			// Relations are saved after the main document has been written.
			document.SaveRelations(this);
			return true;
		}

		/// <summary>
		/// Relations are deleted first; if DeleteRelations returns false, the document itself is
		/// kept and false is returned.
		/// </summary>
		public virtual async Task<bool> DeleteAsync<T>(T document, RemoveOptions options = null) where T : DocumentBase
		{
			if (Manager.UseServer)
			{
				if (document == null) { return false; }
				if (!document.DeleteRelations(this)) { return false; }
				await Collection.RemoveAsync(document.Id, options).ConfigureAwait(false);
			}
			else return Delete<T>(document, options);
			return true;
		}

		public virtual bool Delete<T>(T document, RemoveOptions options = null) where T : DocumentBase
		{
			if (Manager.UseServer)
			{
				return DeleteAsync<T>(document, options).GetAwaiter().GetResult();
			}
			if (document == null) { return false; }
			if (!document.DeleteRelations(this)) { return false; }
			// By this point relations have already been deleted, even if the document is then not
			// found and false is returned.
			Document doc = Database?.GetDocument(document.Id);
			if (doc == null) { return false; }
			Database.Delete(doc.ToMutable());
			return true;
		}

		#endregion Public Methods

		#region Static Methods

		/// <summary>
		/// The alias qualifies the Type property when the query joins several data sources.
		/// </summary>
		public static IExpression CreateWhereDocumentTypeEquals(string typeName, string alias = null)
		{
			if (string.IsNullOrWhiteSpace(alias))
			{
				return Expression.Property("Type").EqualTo(Expression.Value(typeName));
			}
			return Expression.Property("Type").From(alias).EqualTo(Expression.Value(typeName));
		}

		/// <summary>
		/// Matches ids that begin with the type name and a tilde, so "Order" matches "Order~42".
		/// </summary>
		public static IExpression CreateDocumentTypeIdFilter(string typeName, string alias = null)
		{
			IExpression rtnExpr = Expression.String($"{typeName}~%");
			if (string.IsNullOrWhiteSpace(alias))
			{
				return Meta.ID.Like(rtnExpr);
			}
			return Meta.ID.From(alias).Like(rtnExpr);
		}

		/// <summary>
		/// Backslashes and double quotes are escaped so the type name stays inside the string
		/// literal. A null alias gives meta().id, and "Order" with alias "o" gives meta(o).id LIKE
		/// "Order~%".
		/// </summary>
		public static string CreateDocumentTypeIdFilterForServer(string typeName, string alias = null)
		{
			string safeTypeName = typeName?.Replace("\\", "\\\\").Replace("\"", "\\\"");
			return $"meta({alias ?? string.Empty}).id LIKE \"{safeTypeName}~%\"";
		}

		/// <summary>
		/// Each document's RowId becomes one string expression for an IN list; empty input gives an
		/// empty array.
		/// </summary>
		public static IExpression[] GetInClause(IEnumerable<DocumentBase> docs)
		{
			List<IExpression> rtn = new List<IExpression>();
			foreach (DocumentBase doc in docs)
			{
				rtn.Add(Expression.String(doc.RowId.ToString()));
			}
			return rtn.ToArray();
		}

		#endregion Static Methods

		#region Blob access to Sync Gateway

		/// <summary>
		/// Blocking form of GetBlobFromServerAsync with the same URL and status handling.
		/// </summary>
		[Obsolete("Use GetBlobFromServerAsync instead.")]
		public Blob GetBlobFromServer(DocumentBase doc, string propertyName)
		{
			HttpResponseMessage response = Manager.SyncGatewayClient.GetAsync($"{SyncGatewayUri}/{doc.Id}/blob_%2F{propertyName}").GetAwaiter().GetResult();
			if (response.StatusCode == HttpStatusCode.NotFound) { return null; }
			response.EnsureSuccessStatusCode();

			byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			return new Blob(response.Content.Headers.ContentType.MediaType, data);
		}

		/// <summary>
		/// The attachment is addressed as "blob_/" plus the property name, with the slash encoded
		/// as %2F. A 404 returns null, other failures throw, and the media type comes from the
		/// response header.
		/// </summary>
		public virtual async Task<Blob> GetBlobFromServerAsync(DocumentBase doc, string propertyName)
		{
			HttpResponseMessage resp = await Manager.SyncGatewayClient.GetAsync($"{SyncGatewayUri}/{doc.Id}/blob_%2F{propertyName}").ConfigureAwait(false);
			if (resp.StatusCode == HttpStatusCode.NotFound) { return null; }
			resp.EnsureSuccessStatusCode();

			byte[] data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			return new Blob(resp.Content.Headers.ContentType.MediaType, data);
		}

		/// <summary>
		/// Makes two requests. It first fetches the document to learn its current _rev, then PUTs
		/// the attachment with that rev so the gateway accepts the update. A null blob uploads an
		/// empty body with no content type.
		/// </summary>
		public virtual async Task SaveBlobToServerAsync(string docId, Blob blob, string propertyName)
		{
			string url = $"{SyncGatewayUri}/{docId}";
			HttpResponseMessage response = await Manager.SyncGatewayClient.GetAsync(url).ConfigureAwait(false);
			response.EnsureSuccessStatusCode();
			string contentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			GatewayDocument gatewayDoc = JsonConvert.DeserializeObject<GatewayDocument>(contentString);

			ByteArrayContent content = new ByteArrayContent(blob?.Content ?? new byte[0]);
			if (blob != null)
			{
				content.Headers.ContentType = new MediaTypeHeaderValue(blob.ContentType);
			}
			HttpResponseMessage response2 = await Manager.SyncGatewayClient.PutAsync($"{SyncGatewayUri}/{docId}/blob_%2F{propertyName}?rev={gatewayDoc._rev}", content).ConfigureAwait(false);
			response2.EnsureSuccessStatusCode();
		}

		/// <summary>
		/// In server mode a document that does not exist counts as deleted.
		/// </summary>
		public virtual async Task<bool> IsDeletedAsync(string documentId)
		{
			if (Manager.UseServer)
			{
				IExistsResult result = await Collection.ExistsAsync(documentId).ConfigureAwait(false);
				return !result.Exists;
			}
			return IsDeleted(documentId);
		}

		/// <summary>
		/// The local query returns true for a row flagged deleted and for no row at all, and false
		/// only when a live row is found.
		/// </summary>
		public virtual bool IsDeleted(string documentId)
		{
			if (Manager.UseServer)
			{
				return IsDeletedAsync(documentId).GetAwaiter().GetResult();
			}
			bool found = false;
			using (IWhere query =
					QueryBuilder.Select(SelectResult.Expression(Meta.IsDeleted).As("IsDeleted"))
					.From(DataSource.Database(Database))
					.Where(Meta.ID.EqualTo(Expression.String(documentId))))
			{
				foreach (Result result in query.Execute())
				{
					bool isDel = result.GetBoolean("IsDeleted");
					if (isDel)
					{
						return true;
					}
					found = true;
				}
			}
			return !found;
		}

		public event EventHandler<NeedCredentialsEventArgs> NeedCredentials;

		/// <summary>
		/// Raised after a successful open and after each close.
		/// </summary>
		public event EventHandler OpenChanged;

		#endregion Blob access to Sync Gateway
	}
}
