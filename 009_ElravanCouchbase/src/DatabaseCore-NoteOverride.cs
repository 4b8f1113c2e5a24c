/*
 * Loads the notes of one card for one owning firm, either through a parameterized query on the
 * server bucket or through a Couchbase Lite query on the local database, chosen by GetQuerySource.
 * Both methods query only document ids and then fetch each full Note by id, one fetch per row.
 * SearchNotes also filters by parent type, parent guid and a creation-time window, and returns the
 * newest first. A query source other than the two handled cases yields an empty list.
 */
using CMS.API;
using CMS.API.Data;
using DorvaLix.Couchbase;
using DorvaLix.Core;
using DorvaLix.Core.Math;
using Newtonsoft.Json;
using Elravan.API;
using Elravan.API.Data;
using Elravan.API.Security;
using Elravan.API.Utils;
using Elravan.Couchbase.Data;
using Elravan.Document.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Couchbase.Lite.Query;
using System.Data;
using Couchbase;
using Couchbase.KeyValue;
using Elravan.API.Security.XacmlProfile;
using Elravan.API.Collaboration;
using Elravan.API.Constants;
using Elravan.API.Search;
using Elravan.API.Utils.Document;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore :
    	DatabaseBase,
        IDatabaseCoreBase
    {

        /// <summary>
        /// The result keeps the order in which the query returned the ids, and no ordering is
        /// requested here.
        /// </summary>
        public async override Task<IEnumerable<INote>> GetNotes(Guid cardGuid, Guid ownerFirmId)
        {
            var data = new List<Note>();

            switch (GetQuerySource())
            {
                case QuerySources.MobileAsync:
                    // Only the bucket name is concatenated into the statement. The guids are bound
                    // as $-parameters in their string form, since the documents are matched on the
                    // text of CardGuid and OwnerFirmGuid.
                    var query1 = Manager.TheCluster.QueryAsync<dynamic>(
                    "SELECT meta().id as id " +
                    "FROM " + BucketName + " " +
                    "WHERE " + CreateDocumentTypeIdFilterForServer("Note") + " " +
                    "AND CardGuid = $cardGuid " +
                    "AND OwnerFirmGuid=$firmGuid",
                    options => options.Parameter("cardGuid", cardGuid.ToString()).Parameter("firmGuid", ownerFirmId.ToString()));
                    var yt1 = await query1;
                    // The result status is checked before the rows are streamed.
                    yt1.CheckQueryResult<dynamic>();
                    await foreach (var bord in yt1.Rows)
                    {
                        // Each row carries only the id, so the full document is loaded separately
                        // and added in row order.
                        data.Add(await GetAsync<Note>((string)bord.id).ConfigureAwait(false));
                    }
                    break;
                case QuerySources.Client:
                    // Same filter as the server branch, built as a Couchbase Lite expression. The
                    // using block disposes the query once its results are read.
                    using (var query = QueryBuilder.Select(SelectResult.Expression(Meta.ID))
                                              .From(DataSource.Database(Database))
                                              .Where(CreateDocumentTypeIdFilter("Note")
                    .And(Expression.Property("CardGuid").EqualTo(Expression.String(cardGuid.ToString())))
                    .And(Expression.Property("OwnerFirmGuid").EqualTo(Expression.String(ownerFirmId.ToString())))))
                    {
                        foreach (var result in await query.ExecuteAsync())
                        {
                            // Here the load by id is synchronous, unlike the awaited GetAsync in
                            // the server branch.
                            data.Add(Get<Note>(result.GetId()));
                        }
                    }
                    break;
            }

            return data;
        }

        public async override Task<IEnumerable<INote>> SearchNotes(NoteSearchOptions options)
        {
            var data = new List<Note>();

            switch (GetQuerySource())
            {
                case QuerySources.MobileAsync:
                    // Every criterion is required. For example, a ParentType of 2 is bound as the
                    // integer 2 and compared to the stored number. The time bounds are converted
                    // to UTC ISO 8601 strings, so CreateTime is compared as text on both ends.
                    var query1 = Manager.TheCluster.QueryAsync<dynamic>(
                    "SELECT meta().id as id " +
                    "FROM " + BucketName + " " +
                    "WHERE " + CreateDocumentTypeIdFilterForServer("Note") + " " +
                    "AND CardGuid = $cardGuid " +
                    "AND OwnerFirmGuid = $ownerFirmGuid " +
                    "AND ParentType = $parentType " +
                    "AND ParentGuid = $parentGuid " +
                    "AND CreateTime >= $createTimeStart and CreateTime <= $createTimeEnd " +
                    "ORDER BY CreateTime DESC",
                    qo => qo.Parameter("cardGuid", options.CardGuid.ToString())
                    .Parameter("ownerFirmGuid", options.OwnerFirmId.ToString())
                    .Parameter("parentType", (int)options.ParentType)
                    .Parameter("parentGuid", options.ParentGuid.ToString())
                    .Parameter("createTimeStart", options.CreateTimeFrom.ToUniversalTime().ToExtendedIso8601String())
                    .Parameter("createTimeEnd", options.CreateTimeTo.ToUniversalTime().ToExtendedIso8601String()));
                    var yt1 = await query1;
                    yt1.CheckQueryResult<dynamic>();
                    // Rows arrive newest first because of the ORDER BY, and the list keeps that
                    // order.
                    await foreach (var bord in yt1.Rows)
                    {
                        data.Add(await GetAsync<Note>((string)bord.id).ConfigureAwait(false));
                    }
                    break;
                case QuerySources.Client:
                    // Between includes both bounds, which matches the >= and <= of the server
                    // query. A note created exactly at CreateTimeTo is therefore included.
                    using (var query = QueryBuilder.Select(SelectResult.Expression(Meta.ID))
                                              .From(DataSource.Database(Database))
                                              .Where(CreateDocumentTypeIdFilter("Note")
                .And(Expression.Property("CardGuid").EqualTo(Expression.String(options.CardGuid.ToString())))
                .And(Expression.Property("OwnerFirmGuid").EqualTo(Expression.String(options.OwnerFirmId.ToString())))
                .And(Expression.Property("ParentType").EqualTo(Expression.Int((int)options.ParentType)))
                .And(Expression.Property("ParentGuid").EqualTo(Expression.String(options.ParentGuid.ToString())))
                .And(Expression.Property("CreateTime").Between(
                                Expression.String(options.CreateTimeFrom.ToUniversalTime().ToExtendedIso8601String()),
                                Expression.String(options.CreateTimeTo.ToUniversalTime().ToExtendedIso8601String()))))
                                              .OrderBy(Ordering.Property("CreateTime").Descending()))
                    {
                        foreach (var result in await query.ExecuteAsync())
                        {
                            // The list keeps the descending CreateTime order of the query results.
                            data.Add(Get<Note>(result.GetId()));
                        }
                    }
                    break;
            }

            // The list is empty when nothing matched or the query source was not handled.
            return data;
        }
    }
}
