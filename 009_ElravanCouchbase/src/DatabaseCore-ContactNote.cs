/*
 * Looks up contacts and notes for a firm, either on the Couchbase Server cluster through N1QL or
 * in the local Couchbase Lite database, chosen on each call by GetQuerySource(false). Every query
 * selects only document ids, filtered by document type and owner firm. Each id is then loaded as a
 * full document, with GetAsync on the server or Get locally, so results keep the query's row
 * order. The search methods build a predicate step by step and then add an ordering and optional
 * zero-based paging. Within is a shared helper that bounds a note date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Couchbase.KeyValue;
using Couchbase.Lite.Query;
using Couchbase.Query;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Search;
using CBLiteQueryExpression = Couchbase.Lite.Query.Expression;

namespace Elravan.Couchbase
{
	public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
	{
		/// <summary>
		/// Returns the contacts of one card for one firm. The local branch sorts them by name; the
		/// server branch adds no ORDER BY.
		/// </summary>
		public async Task<IEnumerable<IContact>> GetContactsForListingAsync(Guid cardGuid, Guid ownerFirmId)
		{
			// The list holds Data.Contact, but it can be returned as IEnumerable<IContact> because
			// IEnumerable<T> is covariant.
			List<Data.Contact> results = new List<Data.Contact>();

			// The server is not pinged to choose the source. A source other than
			// Server or Mobile matches no case and yields an empty list.
			switch (GetQuerySource(false))
			{
				case QuerySources.Server:
					// The card and firm ids are sent as named parameters. RequestPlus scan
					// consistency makes the query wait until the index includes every mutation
					// made before the request, so recently saved contacts are returned.
					IQueryResult<dynamic> queryResult = await Manager.TheCluster.QueryAsync<dynamic>(
						  "SELECT meta().id as id FROM " + BucketName + " WHERE " +
						  CreateDocumentTypeIdFilterForServer("Contact") + 
						  " AND CardGuid=$cardGuid AND OwnerFirmGuid=$firmGuid",
						  options => options.Parameter("$cardGuid", cardGuid).Parameter("$firmGuid", ownerFirmId).ScanConsistency(QueryScanConsistency.RequestPlus));

					// The result is checked before its rows are read.
					QueryHelpers.CheckQueryResult(queryResult);
					var rows = queryResult.Rows;

					await foreach (var row in rows)
					{
						// The dynamic id is cast to string, and each document is fetched by a
						// separate awaited call, one row at a time.
						results.Add(await GetAsync<Data.Contact>((string)row.id).ConfigureAwait(false));
					}

					break;

				case QuerySources.Mobile:
					var query = QueryBuilder.Select(
							SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(nameof(Data.Contact))
							.And(CBLiteQueryExpression.Property(nameof(Data.Contact.CardGuid)).EqualTo(CBLiteQueryExpression.String(cardGuid.ToString())))
							.And(CBLiteQueryExpression.Property(nameof(IContact.OwnerFirmGuid)).EqualTo(CBLiteQueryExpression.String(ownerFirmId.ToString()))))
						.OrderBy(global::Couchbase.Lite.Query.Ordering.Property(nameof(Data.Contact.ContactName)).Ascending());

                    // The using block disposes the local query once its rows have been read.
                    using(query)
                    {
                        foreach (var row in await query.ExecuteAsync())
                        {
                            results.Add(Get<Data.Contact>(row.GetId()));
                        }
                    }

					break;
			}

			return results;
		}

		/// <summary>
		/// Searches contacts by firm, with optional card, text and ordering. Text search is only
		/// supported on the local database.
		/// </summary>
		public async Task<IEnumerable<IContact>> FindContactsAsync(ContactSearchOptions options)
		{
			List<IContact> results = new List<IContact>();

			switch (GetQuerySource(false))
			{
				case QuerySources.Server:
					StringBuilder sb = new StringBuilder();
					sb.Append("SELECT meta(c).id FROM " + BucketName + " AS c");

					// OwnerFirmGuid and CardGuid are written into the statement text as quoted
					// literals, not as parameters.
					sb.Append(String.Format(" WHERE {0} AND c.{1}='{2}'", CreateDocumentTypeIdFilterForServer(nameof(Data.Contact),"c"), nameof(IContact.OwnerFirmGuid), options.OwnerFirmGuid));

					if(options.CardGuid != null)
                    {
						sb.Append(String.Format(" AND c.{0}='{1}'", nameof(Data.Contact.CardGuid), options.CardGuid));
					}

                    if(!String.IsNullOrWhiteSpace(options.SearchText))
					{
						// On the server, a non-blank SearchText ends the search with this
						// exception before any query is run.
						throw new NotImplementedException("FindContactsAsync does not support SearchText server-side.");
					}

					// Any ordering other than ByName or NewestFirst adds no ORDER BY clause.
					switch (options.Ordering)
                    {
						case ContactOrderings.ByName:
							sb.Append(" ORDER BY c." + nameof(Data.Contact.ContactName));
							break;

						case ContactOrderings.NewestFirst:
							sb.Append(" ORDER BY c." + nameof(Data.Contact.CreateDate) + " DESC");
							break;
					}

					// This call passes no options, so unlike the other server queries it uses the
					// default scan consistency.
					IQueryResult<dynamic> queryResult = await Manager.TheCluster.QueryAsync<dynamic>(sb.ToString());

					QueryHelpers.CheckQueryResult(queryResult);
					var rows = queryResult.Rows;

					await foreach (var row in rows)
					{
						results.Add(await GetAsync<Data.Contact>((string)row.id).ConfigureAwait(false));
					}

					break;

				case QuerySources.Mobile:
					global::Couchbase.Lite.Query.IExpression predicate = CreateDocumentTypeIdFilter(nameof(Data.Contact))
						.And(CBLiteQueryExpression.Property(nameof(IContact.OwnerFirmGuid)).EqualTo(CBLiteQueryExpression.String(options.OwnerFirmGuid.ToString())));

					if(!String.IsNullOrWhiteSpace(options.SearchText))
					{
						// The search text is wrapped in asterisks and matched against the contact
						// full-text index.
						predicate = predicate.And(global::Couchbase.Lite.Query.FullTextExpression.Index(_contactFullTextIndexName).Match("*" + options.SearchText + "*"));
					}

					if(options.CardGuid != null)
                    {
						// CardGuid is nullable, so its Value is compared as a string, matching how
						// the ids are stored.
						predicate = predicate.And(CBLiteQueryExpression.Property(nameof(Data.Contact.CardGuid)).EqualTo(CBLiteQueryExpression.String(options.CardGuid.Value.ToString())));
					}

					// This stays null unless one of the two known orderings is chosen.
					global::Couchbase.Lite.Query.IOrdering[] orderings = null;

					switch (options.Ordering)
					{
						case ContactOrderings.ByName:
							orderings = new global::Couchbase.Lite.Query.IOrdering[]
							{ global::Couchbase.Lite.Query.Ordering.Property(nameof(Data.Contact.ContactName)).Ascending() };
							break;

						case ContactOrderings.NewestFirst:
							orderings = new global::Couchbase.Lite.Query.IOrdering[]
							{ global::Couchbase.Lite.Query.Ordering.Property(nameof(Data.Contact.CreateDate)).Descending() };
							break;
					}

					var query = QueryBuilder.Select(
							SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(predicate)
						.OrderBy(orderings);

					using (query)
					{
						IQuery paged = query;
						// Paging applies only when PageSize is positive. Limit takes the row count
						// and an offset of PageIndex*PageSize, so PageSize 20 and PageIndex 2 skip
						// 40 rows and return rows 41 to 60.
						if (options.PageSize > 0)
						{
							paged = query.Limit(CBLiteQueryExpression.Int(options.PageSize), CBLiteQueryExpression.Int(options.PageIndex*options.PageSize));
						}

						foreach (var row in await paged.ExecuteAsync())
						{
							results.Add(Get<Data.Contact>(row.GetId()));
						}
					}

					break;
			}

			return results;
		}

		/// <summary>
		/// Returns every note on one card for one firm, in no set order. The server branch uses the
		/// same parameterised RequestPlus query as GetContactsForListingAsync.
		/// </summary>
		public async Task<IEnumerable<INote>> GetNotesForCardAsync(Guid cardGuid, Guid ownerFirmId)
		{
			List<Data.Note> results = new List<Data.Note>();

			switch (GetQuerySource(false))
			{
				case QuerySources.Server:
					IQueryResult<dynamic> queryResult = await Manager.TheCluster.QueryAsync<dynamic>(
						"SELECT meta().id as id FROM " + BucketName + " WHERE " +
						CreateDocumentTypeIdFilterForServer(nameof(Data.Note)) +
						" AND CardGuid=$cardGuid AND OwnerFirmGuid=$firmGuid",
						options => options.Parameter("$cardGuid", cardGuid).Parameter("$firmGuid", ownerFirmId).ScanConsistency(QueryScanConsistency.RequestPlus));

					QueryHelpers.CheckQueryResult(queryResult);
					var rows = queryResult.Rows;

					await foreach (var row in rows)
					{
						results.Add(await GetAsync<Data.Note>((string)row.id).ConfigureAwait(false));
					}

					break;

				case QuerySources.Mobile:
					var query = QueryBuilder.Select(
							SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(CreateDocumentTypeIdFilter(nameof(Data.Note))
							.And(CBLiteQueryExpression.Property(nameof(IContact.OwnerFirmGuid)).EqualTo(CBLiteQueryExpression.String(ownerFirmId.ToString())))
							.And(CBLiteQueryExpression.Property(nameof(Data.Note.CardGuid)).EqualTo(CBLiteQueryExpression.String(cardGuid.ToString()))));

					using (query)
					{
						foreach (var row in await query.ExecuteAsync())
						{
							results.Add(Get<Data.Note>(row.GetId()));
						}
					}

					break;
			}

			return results;
		}

		/// <summary>
		/// Only local search is supported. Filters by firm, and by card, status, dates, user and text
		/// when given, with optional paging.
		/// </summary>
		public async Task<IEnumerable<INote>> FindNotesAsync(NoteSearchOptions options)
		{
			List<INote> results = new List<INote>();

			switch (GetQuerySource(false))
			{
				case QuerySources.Server:
					// Only the local database can run this search. A server source throws before
					// any filter is built.
					throw new NotImplementedException("FindNotesAsync not implemented for server queries (used by Library)");

				case QuerySources.Mobile:
					var predicate = CreateDocumentTypeIdFilter(nameof(Data.Note))
						.And(CBLiteQueryExpression.Property(nameof(IContact.OwnerFirmGuid)).EqualTo(CBLiteQueryExpression.String(options.OwnerFirmGuid.ToString())));

                    if (options.CardGuid != null)
                    {
						predicate = predicate.And(CBLiteQueryExpression.Property(nameof(Data.Note.CardGuid)).EqualTo(CBLiteQueryExpression.String(options.CardGuid.Value.ToString())));
					}

					// The status, date, user and text filters (as GetNotesAsync of DatabaseCore-NoteSearch):
					// newest note first, or each status in ascending order of its own date.
					var noteDate = CBLiteQueryExpression.Property(nameof(Data.Note.NoteDate));
					var completeDate = CBLiteQueryExpression.Property(nameof(Data.Note.CompleteDate));
					var followUpDate = CBLiteQueryExpression.Property(nameof(Data.Note.FollowUpDate));
					// Newest note date first is the ordering for any status without its own case
					// below.
					IOrdering ordering = Ordering.Expression(noteDate).Descending();
					switch (options.Status)
					{
						case NoteStatuses.Complete:
							// With a date range, complete notes are selected by their complete
							// date falling in the range; without one, any complete note.
							if (options.StartDate.HasValue || options.EndDate.HasValue)
								predicate = Within(predicate, completeDate, options.StartDate, options.EndDate);
							else
								predicate = predicate.And(completeDate.NotNullOrMissing());
							// Complete notes are ordered by complete date, ascending.
							ordering = Ordering.Expression(completeDate);
							break;
						case NoteStatuses.Open:
							// With a date range, by note date only; without one, a task not yet
							// complete that has a follow-up date.
							if (options.StartDate.HasValue || options.EndDate.HasValue)
								predicate = Within(predicate, noteDate, options.StartDate, options.EndDate);
							else
								predicate = predicate.And(completeDate.IsNullOrMissing()).And(followUpDate.NotNullOrMissing());
							// Open notes are ordered by follow-up date, ascending, even when a
							// date range filters them by note date.
							ordering = Ordering.Expression(followUpDate);
							break;
						case NoteStatuses.PastDue:
							// Past due means not complete and a follow-up date earlier than the
							// local time at which the query is built, so a note becomes past due
							// only on a later search.
							predicate = predicate.And(completeDate.IsNullOrMissing()).And(followUpDate.LessThan(CBLiteQueryExpression.Date(DateTimeOffset.Now)));
							ordering = Ordering.Expression(followUpDate);
							break;
						default:
							// The bounds are taken as whole days, so the end day's notes are included.
							predicate = Within(predicate, noteDate, options.StartDate?.Date, options.EndDate?.Date.AddDays(1).AddMilliseconds(-1));
							break;
					}

					// A user matches either as the note's user or as its follow-up member.
					if (options.FilterUserId.HasValue)
						predicate = predicate.And(CBLiteQueryExpression.Property(nameof(Data.Note.NoteUserId)).EqualTo(CBLiteQueryExpression.String(options.FilterUserId.Value.ToString()))
							.Or(CBLiteQueryExpression.Property(nameof(Data.Note.FollowUpMemberId)).EqualTo(CBLiteQueryExpression.String(options.FilterUserId.Value.ToString()))));

					// The text is wrapped in asterisks and matched against the note full-text
					// index, after all the other filters.
					if (!string.IsNullOrWhiteSpace(options.SearchText))
						predicate = predicate.And(FullTextExpression.Index(_noteFullTextIndexName).Match("*" + options.SearchText + "*"));

					var query = QueryBuilder.Select(
							SelectResult.Expression(Meta.ID))
						.From(DataSource.Database(Database))
						.Where(predicate)
						.OrderBy(ordering);

					using (query)
					{
						IQuery paged = query;
						if(options.PageSize > 0)
						{
							// Same zero-based paging as contacts: PageSize 10 and PageIndex 3 skip
							// 30 rows, in the order above.
							paged = query.Limit(CBLiteQueryExpression.Int(options.PageSize), CBLiteQueryExpression.Int(options.PageIndex * options.PageSize));
						}

						foreach (var row in await paged.ExecuteAsync())
						{
							results.Add(Get<Data.Note>(row.GetId()));
						}
					}

					break;
			}

			return results;
		}

		/// <summary>
		/// The predicate with the date property bounded by whichever of start and end is given.
		/// </summary>
		static global::Couchbase.Lite.Query.IExpression Within(global::Couchbase.Lite.Query.IExpression predicate, global::Couchbase.Lite.Query.IExpression date, DateTimeOffset? start, DateTimeOffset? end)
		{
			// Both bounds are inclusive. With neither bound given, the predicate is returned
			// unchanged.
			if (start.HasValue)
				predicate = predicate.And(date.GreaterThanOrEqualTo(CBLiteQueryExpression.Date(start.Value)));
			if (end.HasValue)
				predicate = predicate.And(date.LessThanOrEqualTo(CBLiteQueryExpression.Date(end.Value)));
			return predicate;
		}
	}
}
