/*
 * Adds awaitable wrappers that run a query's blocking Execute on a thread-pool task, so callers
 * can await the results without blocking their own thread.
 */
using Couchbase.Lite.Query;
using System.Threading.Tasks;

namespace Elravan.Couchbase
{
	public static class LiteExtensions
	{
		#region IOrderBy

		public static async Task<IResultSet> ExecuteAsync(this IOrderBy orderBy)
		{
			return await Task.Run(() =>
			{
				return orderBy.Execute();
			}).ConfigureAwait(false);
		}

		#endregion

		#region IWhere (and any other query)

		public static async Task<IResultSet> ExecuteAsync(this IQuery where)
		{
			return await Task.Run(() =>
			{
				return where.Execute();
			}).ConfigureAwait(false);
		}

		#endregion
	}
}
