/*
 * Coordinates a set of DatabaseBase instances against a local Couchbase Lite store, a Couchbase
 * Server cluster, or both, as chosen by the UseMobile and UseServer flags passed to the
 * constructor. OpenAsync opens the mobile databases first. It then connects the cluster, reads the
 * server version and opens each database for the server, rolling back if that fails. CloseAsync
 * undoes this only after a successful open. IsReady and OpenChanged report the open state, busy
 * messages from registered databases are relayed upward, and a lazily built HttpClient carries
 * Sync Gateway authorization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Couchbase;
using Couchbase.Core.Version;
using Couchbase.Diagnostics;
using Couchbase.Lite;
using DorvaLix.Core;

namespace DorvaLix.Couchbase
{
	public class DatabaseManager : BindableBase
	{
		private bool _isReady;
		/// <summary>
		/// Built on first read of SyncGatewayClient, so NeedGatewayCredentials is raised once per
		/// manager, at that moment, not at construction.
		/// </summary>
		private HttpClient _syncGatewayClient;

		public List<DatabaseBase> Databases { get; } = new List<DatabaseBase>();

		public DatabaseManager(string serverAddress, bool useServer = false, bool useMobile = true)
		{
			ServerUri = new Uri(serverAddress);
			UseServer = useServer;
			UseMobile = useMobile;
		}

		public ICluster TheCluster { get; protected set; }

		public Uri ServerUri { get; }

		public bool IsReady
		{
			get { return _isReady; }
			set { SetProperty(ref _isReady, value); }
		}

		public static DatabaseManager Current { get; set; }

		/// <summary>
		/// Gets or sets the ID of the user that will log into the
		/// databases.
		/// </summary>
		public virtual Guid UserId { get; set; }

		public bool UseServer { get; protected set; }

		public bool UseMobile { get; protected set; }

		public PlatformCodes PlatformCode { get; set; }

		public double ServerVersion { get; protected set; }

		public HttpClient SyncGatewayClient
		{
			get
			{
				if (_syncGatewayClient == null)
				{
					_syncGatewayClient = new HttpClient();
					var e = new NeedAuthTypeCredentialsEventArgs();

					NeedGatewayCredentials?.Invoke(this, e);

					// A full credentials string wins; otherwise username and password are joined,
					// e.g. "a" and "b" become "a:b" and then "YTpi".
					if (string.IsNullOrWhiteSpace(e.Credentials) && !string.IsNullOrWhiteSpace(e.Username) &&
					    !string.IsNullOrWhiteSpace(e.Password))
					{
						var bytes = Encoding.UTF8.GetBytes(e.Username + ":" + e.Password);
						e.Credentials = Convert.ToBase64String(bytes);
					}

					if (string.IsNullOrWhiteSpace(e.Credentials))
						throw new ArgumentException("Gateway credentials are required.", nameof(e.Credentials));

					_syncGatewayClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(e.AuthenticationType,
						e.Credentials);
				}

				return _syncGatewayClient;
			}
		}

		public event EventHandler<DatabaseExceptionEventArgs> DatabaseError;

		/// <summary>
		/// Calls the error handler if it has been set.
		/// </summary>
		/// <param name="ex"></param>
		/// <returns></returns>
		internal bool CallErrorHandler(DatabaseBase sender, Exception ex)
		{
			// The return value tells the calling database whether someone handled the error, so it
			// can decide whether to rethrow.
			if (DatabaseError == null)
				return false;

			DatabaseError?.Invoke(sender, new DatabaseExceptionEventArgs(ex));
			return true;
		}

		public event EventHandler OpenChanged;
		public event EventHandler<NeedAuthTypeCredentialsEventArgs> NeedGatewayCredentials;

		public void AddDatabase(DatabaseBase database)
		{
			if (database == null) return;

			// Subscribing here is what lets Database_PropertyChanged mirror each database's busy
			// message onto the manager.
			database.PropertyChanged += Database_PropertyChanged;
			Databases.Add(database);
		}

		public virtual async Task OpenAsync(string pathName, bool openMobileUsingAsync = false, ClusterOptions serverOptions = null)
		{
			if (UseMobile)
			{
				// Sequential opening is the default; the other branch starts every OpenAsync at
				// once and waits for all of them.
				if (openMobileUsingAsync == false)
				{
					foreach (var db in Databases)
						await db.OpenAsync(pathName);
				}
				else
				{
					var tasks = new List<Task>();

					foreach (var db in Databases)
						tasks.Add(db.OpenAsync(pathName));

					await Task.WhenAll(tasks).ConfigureAwait(false);
				}
			}

			if (UseServer)
			{
				if (serverOptions == null)
					throw new ArgumentException("Please provide server options", nameof(serverOptions));

				if (string.IsNullOrWhiteSpace(serverOptions.ConnectionString))
					serverOptions.ConnectionString = "couchbase://" + ServerUri.Host;

				TheCluster = await Cluster.ConnectAsync(serverOptions).ConfigureAwait(false);

				// GetVersionAsync() only works with Couchbase 6.5 or higher.  Failures to get
				// the version should be considered an older version.
				try
				{
					var provider = (IClusterVersionProvider)TheCluster.ClusterServices.GetService(typeof(IClusterVersionProvider));

					var version = await provider.GetVersionAsync().ConfigureAwait(false);

					if (version.HasValue)
					{
						if (version.Value.Version != null)
							ServerVersion = double.Parse(string.Format("{0}.{1}", version.Value.Version.Major, version.Value.Version.Minor), CultureInfo.InvariantCulture);
					}
				}
				catch
				{
					// Just ignore because this means we're on an older server.
				}

				try
				{
					// Ping wont work with prior 6.5.
					if (ServerVersion >= 6.5)
						await TheCluster.WaitUntilReadyAsync(TimeSpan.FromSeconds(1)).ConfigureAwait(false);

					foreach (var db in Databases)
						await db.OpenForServerAsync().ConfigureAwait(false);
				}
				catch
				{
					// Any failure here closes the already opened mobile databases and disposes the
					// cluster, then rethrows, leaving IsReady false and OpenChanged unraised.
					if (UseMobile)
					{
						foreach (var db in Databases)
							db.Close(false);
					}

					await TheCluster.DisposeAsync().ConfigureAwait(false);
					throw;
				}
			}

			IsReady = true;
			OpenChanged?.Invoke(this, EventArgs.Empty);
		}

		public async Task CloseAsync()
		{
			// Calling this before a successful open, or twice, does nothing.
			if (!IsReady)
				return;

			if (UseMobile)
			{
				foreach (var db in Databases)
					db.Close(false);
			}

			if (UseServer)
			{
				if (TheCluster != null)
					await TheCluster.DisposeAsync().ConfigureAwait(false);
			}

			IsReady = false;
			OpenChanged?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void Database_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(BusyMessage):
					// Whichever database changed last sets the manager's message, so with several
					// busy databases only the latest one shows.
					BusyMessage = (sender as BindableBase)?.BusyMessage;
					break;
			}
		}

		public static void InitializeNetDesktop(bool x64 = true, bool forceOverwrite = false)
		{
			var type = typeof(Database);
			// The native library is expected beside the Couchbase Lite assembly and copied there
			// from its x64 or x86 subfolder when missing or when overwriting is forced.
			var netDesktopFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(type.Assembly.Location), "LiteCore.dll");

			if (!System.IO.File.Exists(netDesktopFile) || forceOverwrite)
			{
				var path = System.IO.Path.GetDirectoryName(netDesktopFile);

				if (path != null && !System.IO.Directory.Exists(path))
					System.IO.Directory.CreateDirectory(path);

				var src = System.IO.Path.Combine(path, x64 ? "x64" : "x86", "LiteCore.dll");
				System.IO.File.Copy(src, netDesktopFile, forceOverwrite);
			}
		}

		public Uri GetDatabaseUri(string databaseName)
		{
			return new Uri(ServerUri, new Uri(databaseName, UriKind.Relative));
		}
	}
}
