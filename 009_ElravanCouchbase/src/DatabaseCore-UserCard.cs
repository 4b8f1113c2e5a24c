/*
 * Lists the cards filed in one of the signed-in firm's card groups, sorted by card name. Grouping
 * documents are found by an id prefix made of the grouping key, the user's firm guid and the group
 * id. Each is joined to a user card in this database and to a directory entry in the EBook store,
 * and only the card guid and user-card flag are read back. Each card is then loaded through
 * GetCardAsync, skipping any that do not load. The server path runs N1QL without paging; the
 * mobile path runs a Couchbase Lite query with optional paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Couchbase.Lite;
using Couchbase.Lite.Query;

using DorvaLix.CMS.API.Data;

using DorvaLix.Couchbase;
using Elravan.API.Search;
using Elravan.API.Exceptions;
using Elravan.API.Data;

using static Couchbase.Lite.Query.QueryBuilder;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore
    {
        public async Task<IEnumerable<ICard>> FindCardsInGroupAsync(UserCardGroupingSearchOptions options)
        {
            var results = new List<ICard>();

            // A firm is required before any query, since the firm guid is part of the grouping id
            // pattern.
            if (this.Manager.User?.FirmGuid is null)
            {
                throw new UserFirmNotSetException();
            }

            switch (GetQuerySource(false))
            {
                case QuerySources.Server:

                    // On the server, the sort key is the user card's CardName, or the directory
                    // entry's CardName when that is missing or null. The key is upper-cased, so
                    // the order ignores case.
                    string qry = $"SELECT g.{Data.Keys.CardGuid}, g.{Data.Keys.IsUserCard}" +
                        $"\r\n\t\t\t\t\t\tFROM `{this.BucketName}` AS g" +
                        $"\r\n\t\t\t\t\t\tLEFT JOIN `{this.BucketName}` AS c ON meta(c).id = ('UserCard~' || g.{Data.Keys.CardGuid})" +
                        $"\r\n\t\t\t\t\t\tLEFT JOIN `{this.Manager.EBookCB.BucketName}` AS h ON meta(h).id = ('Directory~' || g.{Data.Keys.CardGuid})" +
                        $"\r\n\t\t\t\t\t\tWHERE meta(g).id LIKE $groupingPattern" +
                        $"\r\n\t\t\t\t\t\tORDER BY UPPER(IFMISSINGORNULL(c.CardName, h.CardName))";
                    var res = await this.Manager.TheCluster.QueryAsync<dynamic>(qry, (queryOptions) =>
                    {
                        // The trailing '~%' after the group id stops one group id from matching a
                        // longer one. Group 4 does not pick up entries of group 42.
                        queryOptions.Parameter("$groupingPattern", $"{Data.Keys.UserCardGrouping}~{this.Manager.User?.FirmGuid}~{options.GroupId}~%");
                    });
                    QueryHelpers.CheckQueryResult(res);

                    await foreach (var row in res.Rows)
                    {
                        // The IsUserCard flag from the grouping row is passed with the guid, so
                        // GetCardAsync knows which kind of card to load.
                        var card = await this.GetCardAsync((Guid)row.CardGuid, (bool)row.IsUserCard).ConfigureAwait(false);
                        if (card != null)
                        {
                            results.Add(card);
                        }
                    }
                    break;

                // Like the server query, the name comes from the "card" join, else from the "ebook"
                // join (listings, which sort first here as their "card" name is missing).
                case QuerySources.Mobile:
                    // Both joins are left joins matched by id prefix and by each side's RowId
                    // against the grouping's card guid. A grouping whose card is found on neither
                    // side still returns a row.
                    var selection = Select(
                        SelectResult.Expression(Expression.Property(Data.Keys.CardGuid).From("group")),
                        SelectResult.Expression(Expression.Property(Data.Keys.IsUserCard).From("group"))
                        );
                    
                    // from the card bucket
                    var from = selection.From(DataSource.Database(this.Database).As("group"));

                    // join the card and ebook buckets
                    var joins = from.Join(
                        Join.LeftJoin(DataSource.Database(this.Database).As("card"))
                                .On(Meta.ID.From("card").Like(Expression.String("UserCard~%"))
                                    .And(Expression.Property(Data.Keys.RowId).From("card").EqualTo(Expression.Property(Data.Keys.CardGuid).From("group")))),
                        Join.LeftJoin(DataSource.Database(this.Manager.EBookCB.Database).As("ebook"))
                                .On(Meta.ID.From("ebook").Like(Expression.String("Directory~%"))
                                    .And(Expression.Property(Data.Keys.RowId).From("ebook").EqualTo(Expression.Property(Data.Keys.CardGuid).From("group"))))
                        );
                    // This is the same id pattern as the server query, including the '~%' that
                    // stops the group id matching longer ids.
                    var where = joins.Where(Meta.ID.From("group").Like(Expression.String($"{Data.Keys.UserCardGrouping}~{this.Manager.User?.FirmGuid}~{options.GroupId}~%")));
                    
                    var orderBy = where.OrderBy(
                        Ordering.Expression(Function.Upper(Expression.Property(Data.Keys.CardName).From("card"))).Ascending(),
                        Ordering.Expression(Function.Upper(Expression.Property(Data.Keys.CardName).From("ebook"))).Ascending()
                        );
                    
                    IQuery paged = orderBy;
                    // Paging applies only for a positive PageSize, and PageIndex counts from zero.
                    // PageSize 20 with PageIndex 2 skips 40 rows and returns rows 41 to 60, while
                    // a PageSize of 0 returns every row.
                    if (options.PageSize > 0)
                    {
                        paged = orderBy.Limit(Expression.Int(options.PageSize), Expression.Int(options.PageIndex * options.PageSize));
                    }

                    var rs = await paged.ExecuteAsync();

                    foreach (var row in rs)
                    {
                        // The card guid is read with GetGuidRequired by its key, and the user-card
                        // flag chooses which kind of card GetCardAsync loads.
                        var card = await this.GetCardAsync(row.GetGuidRequired(Data.Keys.CardGuid), row.GetBoolean(Data.Keys.IsUserCard)).ConfigureAwait(false);
                        if (card != null)
                        {
                            results.Add(card);
                        }
                    }
                    break;

                default:
                    break;
            }
            return results;
        }
    }
}
