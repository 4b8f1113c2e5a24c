/*
 * Names where a query runs; QuerySourceException reports an unavailable one.
 */
namespace DorvaLix.Couchbase
{
	public enum QuerySources { None, Server, Mobile };
}
