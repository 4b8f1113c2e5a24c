/*
 * Searches stored notes for one owning firm and lists a company's active support users.
 * GetNotesAsync picks the backend through GetQuerySource: Server builds an N1QL string run on the
 * cluster, and Local composes a Couchbase Lite expression query on the local database. Both
 * branches select only document ids and then load each full note by id, so notes come back in
 * query order. GetSupportUsersByCompanyIdAsync always queries the local database and loads each
 * matching user the same way.
 */
using Couchbase;
using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Query;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using DorvaLix.CMS.API.Data.Factory;
using DorvaLix.CMS.API.Data.Company;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Search;
using Elravan.Couchbase.Data;
using Elravan.Couchbase.Data.Migration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
	{
        /// <summary>
        /// Collects loaded notes into one list and returns it. If GetQuerySource yields neither
        /// Server nor Local, no query runs and the list is empty.
        /// </summary>
        public async Task<IEnumerable<INote>> GetNotesAsync(NoteSearchOptions options)
        {
            List<Note> notes = new List<Note>();

            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    StringBuilder query = new StringBuilder();

                    // The statement is plain text. Bucket name and filter values are spliced in
                    // directly, with values wrapped in single quotes. The document type and owner
                    // firm filters are always applied.
                    query.Append("SELECT meta(n).id FROM " + BucketName + " AS n");
                    query.Append(string.Format(" WHERE {0} AND n.{1}='{2}'", CreateDocumentTypeIdFilterForServer("Note", "n"), CoreConstants.DataObjectOwnerFirmGuidPropertyName, options.OwnerFirmGuid));

                    // Both a null and an empty Guid skip the user filter. So Guid.Empty means "all
                    // users" here, not "notes with an empty user id".
                    if (options.FilterUserId != null && (options.FilterUserId != Guid.Empty))
                    {
                        query.Append(string.Format(" AND n.{0}='{1}'", CoreConstants.NoteUserIdPropertyName, options.FilterUserId.Value));
                    }

                    // Statuses without a case here add no status clause, so every note matching
                    // the other filters is returned.
                    switch (options.Status)
                    {
                        case NoteStatuses.AllComplete:
                            query.Append(string.Format(" AND n.{0} IS NOT NULL", CoreConstants.CompleteDatePropertyName));
                            break;

                        case NoteStatuses.AllFollowUp:
                            query.Append(string.Format(" AND n.{0} IS NULL AND n.{1} IS NOT NULL", CoreConstants.CompleteDatePropertyName, CoreConstants.FollowUpDatePropertyName));
                            break;

                        case NoteStatuses.AllOverdue:
                            // Overdue means not complete and a follow-up date before now, with
                            // now written in the stored ISO-8601 UTC form so the text compares in
                            // date order.
                            query.Append(string.Format(" AND n.{0} IS NULL AND n.{1} < '{2:yyyy-MM-dd'T'HH':'mm':'ss.fff'Z'}'", CoreConstants.CompleteDatePropertyName, CoreConstants.FollowUpDatePropertyName, DateTimeOffset.UtcNow));
                            break;
                    }

                    // Each State or Country territory becomes one equality test on the matching
                    // note guid property, with " OR " as the separator. The group is parenthesised
                    // before the AND so the ORs cannot escape the other conditions. Other
                    // territory types add nothing.
                    if (options.Territories.Count > 0)
                    {
                        StringBuilder territories = new StringBuilder();

                        foreach (ITerritory territory in options.Territories)
                        {
                            switch (territory.TerritoryType)
                            {
                                case TerritoryTypes.State:
                                    territories.AppendToken(string.Format("n.{0}='{1}'", CoreConstants.NoteStateGuidPropertyName, territory.RowId), " OR ");
                                    break;

                                case TerritoryTypes.Country:
                                    territories.AppendToken(string.Format("n.{0}='{1}'", CoreConstants.NoteCountryGuidPropertyName, territory.RowId), " OR ");
                                    break;
                            }
                        }

                        query.Append(string.Format(" AND ({0})", territories));
                    }

                        // CheckQueryResult is called before the rows are enumerated. Each row
                        // carries only an id column, as named in the SELECT.
                        IQueryResult<object> source = await Manager.TheCluster.QueryAsync<object>(query.ToString());
                    QueryHelpers.CheckQueryResult(source);

                    await foreach (object item in source.Rows)
                    {
                        // The id is read dynamically from the row object. Each row then costs a
                        // separate awaited document fetch, so a result of N ids means N extra
                        // reads.
                        Note note = await GetAsync<Data.Note>((string)((dynamic)item).id).ConfigureAwait(false);

                        notes.Add(note);
                    }

                    break;

                case QuerySources.Local:
                    // Starts from the document type filter. Each later condition is chained with
                    // And, so every filter narrows the result.
                    IExpression where = CreateDocumentTypeIdFilter("Note");

                    where = where.And(Expression.Property(CoreConstants.DataObjectOwnerFirmGuidPropertyName).EqualTo(Expression.String(options.OwnerFirmGuid.ToString())));

                    // The card filter applies only when a card guid is given.
                    if (options.CardGuid != null)
                        where = where.And(Expression.Property(UserConstants.CardGuidPropertyName).EqualTo(Expression.String(options.CardGuid.Value.ToString())));

                    // The default order is newest note date first. The status cases below replace
                    // it with ascending orders on completion or follow-up date.
                    IOrdering ordering = Ordering.Expression(Expression.Property(CoreConstants.NoteDatePropertyName)).Descending();

                    switch (options.Status)
                    {
                        case NoteStatuses.AllComplete:
                            // With a date bound, only the bounds on complete date are applied, and
                            // both are inclusive. A note without a complete date cannot meet a
                            // bound, so the separate not-null test is only needed when no dates
                            // are given.
                            if (options.StartDate.HasValue || options.EndDate.HasValue)
                            {
                                if (options.StartDate.HasValue)
                                    where = where.And(Expression.Property(NoteDataObjectMetadata.CompleteDatePropertyName).GreaterThanOrEqualTo(Expression.Date(options.StartDate.Value)));

                                if (options.EndDate.HasValue)
                                    where = where.And(Expression.Property(NoteDataObjectMetadata.CompleteDatePropertyName).LessThanOrEqualTo(Expression.Date(options.EndDate.Value)));
                            }
                            else
                                where = where.And(Expression.Property(NoteDataObjectMetadata.CompleteDatePropertyName).NotNullOrMissing());

                            // Completed notes are listed oldest completion first, since no
                            // Descending is applied.
                            ordering = Ordering.Expression(Expression.Property(CoreConstants.CompleteDatePropertyName));
                            break;

                        case NoteStatuses.AllFollowUp:
                            // With dates, this case bounds the note date and adds no completion or
                            // follow-up test. Without dates, it requires an open note that has a
                            // follow-up date.
                            if (options.StartDate.HasValue || options.EndDate.HasValue)
                            {
                                if (options.StartDate.HasValue)
                                    where = where.And(Expression.Property(NoteDataObjectMetadata.NoteDatePropertyName).GreaterThanOrEqualTo(Expression.Date(options.StartDate.Value)));

                                if (options.EndDate.HasValue)
                                    where = where.And(Expression.Property(NoteDataObjectMetadata.NoteDatePropertyName).LessThanOrEqualTo(Expression.Date(options.EndDate.Value)));
                            }
                            else
                                where = where.And(Expression.Property(NoteDataObjectMetadata.CompleteDatePropertyName).IsNullOrMissing()).And(Expression.Property(NoteDataObjectMetadata.FollowUpDatePropertyName).NotNullOrMissing());

                            ordering = Ordering.Expression(Expression.Property(NoteDataObjectMetadata.FollowUpDatePropertyName));
                            break;

                        // Open notes whose follow-up date is before the current local time, listed
                        // earliest follow-up first.
                        case NoteStatuses.AllOverdue:
                            where = where.And(Expression.Property(NoteDataObjectMetadata.CompleteDatePropertyName).IsNullOrMissing()).And(Expression.Property(NoteDataObjectMetadata.FollowUpDatePropertyName).LessThan(Expression.Date(DateTimeOffset.Now)));
                            ordering = Ordering.Expression(Expression.Property(NoteDataObjectMetadata.FollowUpDatePropertyName));
                            break;

                        default:
                            // Only in this case are the bounds taken as whole days. A 14:30 end
                            // date therefore includes every note of that day.
                            if (options.StartDate.HasValue)
                                where = where.And(Expression.Property(NoteDataObjectMetadata.NoteDatePropertyName).GreaterThanOrEqualTo(Expression.Date(options.StartDate.Value.Date)));

                            if (options.EndDate.HasValue)
                                where = where.And(Expression.Property(NoteDataObjectMetadata.NoteDatePropertyName).LessThan(Expression.Date(options.EndDate.Value.Date.AddDays(1))));

                            break;
                    }

                    // Any FilterUserId value, including an empty Guid, matches notes either
                    // written by that user or assigned to them as follow-up member.
                    if (options.FilterUserId.HasValue)
                        where = where.And(Expression.Property(CoreConstants.NoteUserIdPropertyName).EqualTo(Expression.String(options.FilterUserId.Value.ToString())).Or(Expression.Property(CoreConstants.NoteFollowUpMemberIdPropertyName).EqualTo(Expression.String(options.FilterUserId.Value.ToString()))));
                    
                    // The text is wrapped in asterisks before matching against the note full-text
                    // index. For example, "pump" becomes "*pump*". Blank or whitespace-only text
                    // adds no condition.
                    if (!string.IsNullOrWhiteSpace(options.SearchText))
                        where = where.And(FullTextExpression.Index(_noteFullTextIndexName).Match("*" + options.SearchText + "*"));

                    // Only document ids are selected. Full notes are fetched one by one below.
                    IFrom from = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database));
                    IWhere whereRouter = from.Where(where);
                    IOrderBy orderByRouter = whereRouter.OrderBy(ordering);

                    using (IOrderBy liteQuery = orderByRouter)
                    {
                        IQuery pagedQuery = liteQuery;

                        // A PageSize of zero or less returns every match. Otherwise the offset is
                        // PageIndex times PageSize, so PageIndex 2 with PageSize 25 gives limit
                        // 25, offset 50, that is matches 51 to 75.
                        if (options.PageSize > 0)
                            pagedQuery = liteQuery.Limit(Expression.Int(options.PageSize), Expression.Int(options.PageIndex * options.PageSize));

                        IResultSet resultSet = await pagedQuery.ExecuteAsync();

                        foreach (Result result in resultSet)
                        {
                            // Each id is loaded with the synchronous Get while the result set is
                            // still open inside the using block.
                            notes.Add(Get<Data.Note>(result.GetId()));
                        }
                    }
                    break;
            }

            return notes;
        }

        /// <summary>
        /// Returns support-user documents tied to the given company personnel guid whose support
        /// status is true, ordered by member number. Each is loaded in turn by id.
        /// </summary>
        public async Task<IEnumerable<IUserBase>> GetSupportUsersByCompanyIdAsync(Guid companyId)
        {
            List<IUserBase> result;
            IExpression where;
            // The data source is disposed only after every user has been loaded, because the
            // result set is enumerated inside this block.
            using (IDataSource from = DataSource.Database(Database))
            {
                where = CreateDocumentTypeIdFilter(UserConstants.DataTypeNameSupportUser);
                where = where.And(Expression.Property(UserConstants.CompanyPersonnelGuidPropertyName).EqualTo(Expression.String(companyId.ToString())));
                where = where.And(Expression.Property(UserConstants.SupportStatusPropertyName).EqualTo(Expression.Boolean(true)));

                IOrdering ordering = Ordering.Expression(Expression.Property(UserConstants.MemberNumberPropertyName));
                result = new List<IUserBase>();

                using (IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(from).Where(where).OrderBy(ordering))
                {
                    IResultSet resultSet = await query.ExecuteAsync();
                    foreach (Result result2 in resultSet)
                    {
                        // Each user is awaited one at a time, so the list keeps the member number
                        // order of the query.
                        result.Add(await GetAsync<IUserBase>(result2.GetId(), default(GetOptions)).ConfigureAwait(false));
                    }
                }
            }
            return result;
        }
    }
}
