/*
 * Supplies the basic-auth credentials the log replicator presents to the sync gateway.
 */
using Couchbase.Lite.Sync;

namespace Elravan.Couchbase
{
	internal static class Helpers
	{
		internal static BasicAuthenticator GetGatewayAuthenticator()
		{
			return new BasicAuthenticator("elravan-sync", "<SYNC_GATEWAY_PASSWORD>");
		}
	}
}
