using System;
using System.Collections.Generic;
using System.Text;
using Couchbase.Query;
using DorvaLix.Core;

namespace DorvaLix.Couchbase
{
	public static class QueryHelpers
	{
		/// <summary>
		/// Expects all items in a collection to derive from <see cref="DocumentBase"/>
		/// because the RowId of each is used in the generated IN clause.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="items"></param>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public static string ToInClause<T>(this IEnumerable<T> items, string columnName) where T : DocumentBase
		{
			StringBuilder buffer = new StringBuilder();

			foreach (var item in items)
				buffer.AppendToken($"'{item.RowId}'", ',');

			if (buffer.Length > 0)
			{
				buffer.Insert(0, columnName + " IN [");
				buffer.Append(']');
			}

			return buffer.ToString();
		}

		public static void CheckQueryResult<T>(this IQueryResult<T> result)
		{
			// Query may (meta data) be null if this was called in the
			// event handler for a query that has been CANCELED.
			if (result.MetaData != null && result.MetaData.Status != QueryStatus.Success)
			{
				if (result.Errors?.Count > 0)
				{
					Exception innerException = null;

					// Walks backwards so that the first error ends up outermost, with later errors
					// nested as inner exceptions.
					for (int i = result.Errors.Count - 1; i >= 0; i--)
					{
						var ex = new QueryException(result.Errors[i], innerException);
						innerException = ex;
					}

					if (innerException != null)
						throw innerException;
				}
				else
					throw new Exception();
			}
		}
	}
}
