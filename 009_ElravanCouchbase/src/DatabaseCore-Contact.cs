/*
 * Finds which header documents of a firm list a given contact card among their address parties,
 * and returns the contact for each match. GetQuerySource chooses the path: a N1QL statement on the
 * remote cluster, or a Couchbase Lite join on the local synced database. Any other source yields
 * an empty list. Both paths filter Contact documents by card and owner firm and join them to that
 * firm's Header documents. They order by header type, then by descending document number, and load
 * the contact through GetContactAsync for each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Couchbase.Query;
using DorvaLix.Core;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using DorvaLix.Couchbase;
using Elravan.API.Search;
using Data = Elravan.Couchbase.Data;
using Elravan.Couchbase.Data;
using Elravan.API.Data;

using static Couchbase.Lite.Query.QueryBuilder;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore
    {
        /// <summary>
        /// The list holds one entry per matching row, not one per distinct contact. A card used on
        /// three headers therefore yields three entries, each loaded separately. Rows whose contact
        /// does not load add nothing.
        /// </summary>
        public async Task<IEnumerable<IContact>> FindContactUsageAsync(Guid cardGuid, Guid ownerFirmId)
        {
            List<Contact> results = new List<Contact>();

            switch (GetQuerySource(false))
            {
                case QuerySources.RemoteServer:

                    // The header is found by its document id, built as 'Header~' + the contact's
                    // OwnerFirmId + '~' + its document number. The WHERE clause then requires
                    // meta(h).id to match 'Header~%', so contacts without a matching header drop
                    // out and the LEFT JOIN acts as an inner join.
                    string qry = $"SELECT c.{Keys.CardGuid} AS CardGuid FROM `{this.Manager.CoreCB.BucketName}` AS c" +
                        $"\r\n\t\t\t\t\t\t LEFT JOIN `{this.Manager.CoreCB.BucketName}` AS h ON meta(h).id = ('Header~' || c.OwnerFirmId || '~' || c.{Keys.DocumentNumber}) AND ANY p IN h.{Keys.Address}.{Keys.Parties}" +
                        $"\r\n\t\t\t\t\t\t SATISFIES (p.{Keys.CardGuid} = $cardGuid AND p.{Keys.OwnerFirmId} = $firmGuid) END" +
                        $"\r\n\t\t\t\t\t\t WHERE meta(c).id LIKE 'Contact~%' AND meta(h).id LIKE 'Header~%' AND c.{Keys.CardGuid} = $cardGuid AND c.{Keys.OwnerFirmId} = $firmGuid" +
                        $"\r\n\t\t\t\t\t\t ORDER BY h.{Keys.Type}, h.{Keys.DocumentNumber} DESC";
                    var res = await this.Manager.TheCluster.QueryAsync<dynamic>(qry, (options) =>
                    {
                        // The card and firm are bound as named parameters rather than spliced into
                        // the text. RequestPlus makes the query wait until the index holds every
                        // write made before the request, so a contact or header saved just before
                        // is seen.
                        options.Parameter("$cardGuid", cardGuid)
                            .Parameter("$firmGuid", ownerFirmId)
                            .ScanConsistency(QueryScanConsistency.RequestPlus);
                    });

                    QueryHelpers.CheckQueryResult(res);

                    // Each row carries only the card guid, so the full contact is read again by
                    // key for every row.
                    await foreach (var row in res.Rows)
                    {
                        var contact = await this.GetContactAsync((Guid)row.CardGuid).ConfigureAwait(false);
                        if (contact != null)
                        {
                            results.Add(contact as Contact);
                        }
                    }
                    break;

                case QuerySources.Synced:
                    // The header side of the join keeps ids starting with the header prefix, owner
                    // firm and delimiter. The header's RowId must equal the contact's FileNo, and
                    // a condition from Extensions.GetArrayAnyNestedExpression must hold over
                    // Address.Parties against the owner firm.
                    var select = Select(
                            SelectResult.Expression(Meta.ID.From(HDR)),
                            SelectResult.Expression(Extensions.GetAccessorExpression(Data.Keys.Address, Data.Keys.Parties, Data.Keys.CardGuid).From(HDR)),
                            SelectResult.Expression(Extensions.GetAccessorExpression(Data.Keys.Address, Data.Keys.Parties, Data.Keys.OwnerFirmId).From(HDR))
                            );

                    // from the main bucket
                    var from = select.From(DataSource.Database(this.Manager.CoreCB.Database).As(MAIN));
                        
                    // join the main bucket with updated header information
                    var join = from.Join(Join.LeftJoin(DataSource.Database(this.Manager.CoreCB.Database).As(HDR))
                            .On(Meta.ID.From(HDR).Like(Expression.String(Data.Header.IdPrefix + ownerFirmId + Data.Keys.Delimiter + "%"))
                                .And(Expression.Property(Data.Keys.RowId).From(HDR).EqualTo(Expression.Property(Data.Keys.FileNo).From(MAIN)))
                                .And(Extensions.GetArrayAnyNestedExpression("pty", "p", Expression.Property(Data.Keys.OwnerFirmId).From("p"), Expression.String(ownerFirmId.ToString()),
                                    Extensions.GetAccessorExpression(Data.Keys.Address, Data.Keys.Parties).From(HDR)))));

                    // apply the select operation
                    var selection = join.Where(Meta.ID.From(MAIN).Like(Expression.String(Data.Contact.IdPrefix + "%"))
                        .And(Expression.Property(Data.Keys.CardGuid).From(MAIN).EqualTo(Expression.String(cardGuid.ToString())))
                        .And(Expression.Property(Data.Keys.OwnerFirmId).From(MAIN).EqualTo(Expression.String(ownerFirmId.ToString()))))
                        .OrderBy(Ordering.Expression(Expression.Property(Data.Keys.Type).From(HDR)),
                            Ordering.Expression(Expression.Property(Data.Keys.DocumentNumber).From(HDR)).Descending());

                    var rs = await selection.ExecuteAsync();

                    foreach (var row in rs)
                    {
                        // The row's columns are not read here. Every row loads the same contact by
                        // the requested cardGuid.
                        var contact = await this.GetContactAsync(cardGuid).ConfigureAwait(false);
                        if (contact != null)
                        {
                            results.Add(contact as Contact);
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
