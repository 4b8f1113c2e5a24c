/*
 * Configures the working-copy e-book database, overriding its local, server-bucket and
 * sync-gateway names and replicating continuously in both directions.
 */
using System.ComponentModel;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Couchbase.Lite.Sync;
using Newtonsoft.Json;
using Couchbase.Lite;

namespace Elravan.Couchbase
{
	[Description("Working Copy")]
	public class DatabaseWorkingCopy : DatabaseEBook, IDatabaseWorkingCopy
	{
		#region Constructors

		public DatabaseWorkingCopy(DatabaseManager owner, bool isForGrid) : base(owner, isForGrid)
		{
		}

		#endregion

		#region Public properties

		public override string DatabaseName { get { return "WorkingCopy"; } }
		public override string BucketName { get { return "ElravanWorking"; } }
		public override string SyncGatewayName { get { return "working"; } }

		#endregion

		#region Initialization

		protected override ReplicatorConfiguration GetReplicatorConfiguration()
		{
			return new ReplicatorConfiguration(Database, new URLEndpoint(Manager.GetDatabaseUri(SyncGatewayName)))
			{
				// Unlike the push-only log database, this replicator sets no channel filter and
				// builds its authenticator inline instead of through Helpers.
				Continuous = true,
				ReplicatorType = ReplicatorType.PushAndPull,
				Authenticator = new BasicAuthenticator("elravan-sync", "<SYNC_GATEWAY_PASSWORD>")
			};
		}
		#endregion
	}
}
