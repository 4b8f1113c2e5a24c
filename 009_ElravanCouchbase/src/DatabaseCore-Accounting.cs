/*
 * Reads and writes accounting data for this partial database class: the directory volumes of a
 * listing and the users who hold them, products, invoices and per-firm invoice settings. Each
 * query method branches on GetQuerySource(). The Server branch runs a cluster query and the Mobile
 * branch runs a Couchbase Lite QueryBuilder query; either way only document ids are selected, and
 * each document is then loaded by id through GetAsync or Get. Ids are built as the type name, a
 * tilde, a guid and, for some types, a further tilde-separated part, so key-prefix LIKE patterns
 * select one firm's or listing's documents. IsProductInUse, FindProductsAsync and
 * FindInvoicesAsync throw NotImplementedException on the Server branch.
 */
using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.User;
using Elravan.API.Search;
using Elravan.Couchbase.Accounting;
using Elravan.Couchbase.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
    {
        /// <summary>
        /// Retrieves a list of all the volumes included in a directory listing
        /// </summary>
        /// <param name="listingId">The unique identifier of a directory listing to retrieve volumes for</param>
        /// <returns>A collection of IVolumeAndQuantity objects</returns>
        public async Task<VolumeCollection> GetVolumesForDirectoryAsync(Guid listingId)
        {
            // Deletion tracking is switched on before any item is added, so the volumes loaded
            // below are not themselves recorded as deletions.
            var retVal = new VolumeCollection() { TrackDeletedItems = true };
            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    // The pattern matches every id that begins with the type name, the listing
                    // guid and a tilde. For listing g that is 'DirectoryVolume~g~%'. Only ids come
                    // back, and each document is then fetched by key.
                    var result = await Manager.TheCluster.QueryAsync<object>($"SELECT meta().id AS id FROM `{BucketName}` WHERE meta().id LIKE '{nameof(DirectoryVolume)}~{listingId}~%'").ConfigureAwait(false);
                    result.CheckQueryResult();
                    await foreach (dynamic row in result.Rows)
                    {
                        DirectoryVolume volume = await GetAsync<DirectoryVolume>((string)row.id).ConfigureAwait(false);
                        // ListingId is taken from the argument, not from the stored document, so
                        // every returned volume reports the listing it was requested for.
                        volume.ListingId = listingId;
                        retVal.Add(volume);
                    }
                    break;
                // Same id-prefix match as the server branch, run against the local database;
                // documents are loaded with the synchronous Get.
                case QuerySources.Mobile:            
                    using (IWhere query =
                             QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database))
                            .Where(Meta.ID.Like(Expression.String($"{nameof(DirectoryVolume)}~{listingId}~%"))))
                    {
                        var results = await query.ExecuteAsync().ConfigureAwait(false);
                        foreach (var row in results)
                        {
                            var element = Get<DirectoryVolume>(row.GetId());
                            element.ListingId = listingId;
                            retVal.Add(element);
                        }
                    }
                    break;
            }
            // When the query source is neither case, the collection comes back empty.
            return retVal;
        }

        /// <summary>
        /// Saves a directory volume and gives that volume to the given users of the listing's firm;
        /// the firm's other users lose it.
        /// </summary>
        public async Task UpdateDirectoryVolumeAsync(IDirectoryVolume volume, List<IUserBase> users)
        {
            // The cast throws InvalidCastException for any IDirectoryVolume that is not a
            // DirectoryVolume. The volume is saved before any user changes.
            await SaveAsync((DirectoryVolume)volume).ConfigureAwait(false);
            // Users are looked up by the volume's ListingId, so the listing must be set before
            // this call.
            foreach (User.User user in await GetUsersInCompanyAsync(volume.ListingId).ConfigureAwait(false))
            {
                // A user's existing entry is matched on the Volume value, not on object identity.
                var userVolume = user.Volumes.FirstOrDefault(v => v.Volume == volume.Volume);
                // Membership in the requested list is decided by RowId, so list entries need not
                // be the same objects as the loaded users.
                if (users.Any(u => u.RowId == user.RowId))
                {
                    // A listed user who already holds the volume is left unchanged and is not
                    // saved.
                    if (userVolume != null)
                        continue;
                    // Only a listed user without the volume reaches this add, then falls through
                    // to the save.
                    user.AddUpdateVolume(volume.Volume, 1, Manager.UserId);
                }
                else if (userVolume == null || !user.Volumes.Remove(userVolume))
                {
                    // An unlisted user lands here when they had no entry or Remove did not take it
                    // out; nothing changed, so the save is skipped.
                    continue;
                }
                // Reached only after an add or a successful removal, so unchanged users cause no
                // writes.
                await SaveUserAsync(user, true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A product is in use when a line item of one of its firm's invoices carries its name.
        /// </summary>
        public bool IsProductInUse(IProduct product)
        {
            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    throw new NotImplementedException("IsProductInUse on server is not yet implemented!");
                case QuerySources.Mobile:
                    // Selects the Header documents whose OwnerFirmId string equals the product's
                    // firm guid.
                    using (var dbQuery = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database))
                        .Where(CreateDocumentTypeIdFilter("Header").And(Expression.Property("OwnerFirmId").EqualTo(Expression.String(product.OwnerFirmId.ToString())))))
                    {
                        foreach (var row in dbQuery.Execute())
                        {
                            // Each header is loaded in full and its line item descriptions are
                            // compared to the product name with exact, case-sensitive string
                            // equality. The loop returns at the first match, so cost grows with
                            // the firm's invoice count.
                            if (Get<Accounting.Header>(row.GetId()).LineItems.Any(li => li.Description == product.ProductName))
                                return true;
                        }
                    }
                    break;
            }
            // Reached when no header matches or when the query source is neither case.
            return false;
        }

        /// <summary>
        /// Retrieves a list of products that match the search options specified by the argument
        /// </summary>
        /// <param name="options">The search options</param>
        /// <returns>A collection of product objects that match the search criteria</returns>
        public async Task<IEnumerable<IProduct>> FindProductsAsync(ProductOptions options)
        {
            var retVal = new List<Accounting.Product>();
            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    throw new NotImplementedException("FindProductsAsync on server is not yet implemented!");
                case QuerySources.Mobile:
                    // The base filter keeps the products of the firm by id prefix
                    // 'Product~{FirmGuid}~'.
                    IExpression query = Meta.ID.Like(Expression.String($"{nameof(Accounting.Product)}~{options.FirmGuid}~%"));
                    if (!string.IsNullOrWhiteSpace(options.ProductName))
                    {
                        // Double quotes are stripped and the text is wrapped in wildcards, so a
                        // ProductName of Oak "A" becomes *Oak A*. A blank or whitespace-only name
                        // adds no filter.
                        query = query.And(FullTextExpression.Index(_productFullTextIndexName).Match($"*{options.ProductName.Replace("\"","")}*"));
                    }
                    // The filter is added only when IsActive and its Value are both non-null.
                    if (options.IsActive?.Value!= null)
                    {
                        query = query.And(Expression.Property("IsActive").EqualTo(Expression.Boolean((bool)options.IsActive.Value)));
                    }
                    using (var dbQuery = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database))
                        .Where(query)
                            .OrderBy(Ordering.Expression(Function.Lower(Expression.Property("ProductName"))))
                        )
                    {
                        IQuery paged = dbQuery;
                        // A PageSize of zero or less returns every match. Otherwise the offset is
                        // PageIndex times PageSize: size 20 and index 2 gives 20 rows after
                        // skipping 40.
                        if (options.PageSize > 0)
                        {
                            paged = dbQuery.Limit(Expression.Int(options.PageSize), Expression.Int(options.PageIndex * options.PageSize));
                        }
                        var results = await paged.ExecuteAsync().ConfigureAwait(false);
                        foreach (var row in results)
                        {
                            retVal.Add(Get<Accounting.Product>(row.GetId()));
                        }
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Retrieves a list of invoices that match the search options in the options parameter
        /// </summary>
        /// <param name="options">The search options specifying the search criteria</param>
        /// <returns>A collection of invoices that match the search criteria</returns>
        public async Task<IEnumerable<IHeaderBase>> FindInvoicesAsync(InvoiceSearchOptions options)
        {
            var retVal = new List<Accounting.Header>();
            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    throw new NotImplementedException("FindInvoicesAsync - Server not yet implemented");
                case QuerySources.Mobile:
                    // Restricts results to Header documents owned by the requested firm.
                    var query = CreateDocumentTypeIdFilter("Header").And(Expression.Property("OwnerFirmId").EqualTo(Expression.String(options.FirmGuid.ToString())));
                    if (options.ListingId != null)
                    {
                        // ListingId is compared against the invoice's CardGuid property.
                        query = query.And(Expression.Property("CardGuid").EqualTo(Expression.String(options.ListingId.ToString())));
                    }
                    if (!string.IsNullOrWhiteSpace(options.SearchText))
                    {                        
                        // Same quote stripping and wildcard wrapping as the product search,
                        // against the invoice full-text index.
                        query = query.And(FullTextExpression.Index(_invoiceFullTextIndexName).Match($"*{options.SearchText.Replace("\"","")}*"));
                    }
                    // InvoiceTypes.NotSet means no invoice type filter is applied.
                    if (options.InvoiceType != InvoiceTypes.NotSet)
                    {
                        query = query.And(Expression.Property("InvoiceType").EqualTo(Expression.Int((int)options.InvoiceType)));
                    }
                    using (var dbQuery = QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database))
                        .Where(query)
                        .OrderBy(Ordering.Property("InvoiceDate").Descending())
                        )
                    {
                        IQuery paged = dbQuery;
                        if (options.PageSize > 0)
                        {
                            // Paging is applied inside the query, before the Status and
                            // FilterUserId checks below. Rows those checks drop are not replaced,
                            // so a page can hold fewer than PageSize invoices.
                            paged = dbQuery.Limit(Expression.Int(options.PageSize), Expression.Int(options.PageIndex * options.PageSize));
                        }
                        var results = await paged.ExecuteAsync().ConfigureAwait(false);
                        foreach (var row in results)
                        {
                            var item = Get<Accounting.Header>(row.GetId());
                            switch (options.Status)
                            {
                                case InvoiceStatuses.NotSet:
                                    break;
                                case InvoiceStatuses.Open:
                                    // Open skips an invoice only when its balance is zero and its
                                    // total is not. Total 100 with balance 0 is skipped; total 0
                                    // with balance 0 is kept as open.
                                    if (item.BalanceDue() == 0 && item.LineItems.TotalAmount() != 0)
                                    {
                                        continue;
                                    }
                                    break;
                                case InvoiceStatuses.Paid:
                                    // Paid keeps any invoice with zero balance, including
                                    // zero-total invoices that Open also keeps.
                                    if (item.BalanceDue() != 0)
                                    {
                                        continue;
                                    }
                                    break;
                            }
                            // A null or empty FilterUserId applies no user filter. Otherwise an
                            // invoice is kept when either its creator or its last modifier
                            // matches.
                            if ((options.FilterUserId??Guid.Empty) != Guid.Empty)
                            {
                                if (item.CreateUserId != options.FilterUserId && item.ModifyUserId != options.FilterUserId)
                                {
                                    continue;
                                }
                            }
                            retVal.Add(item);
                        }
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Retrieves the default settings to use when creating a new invoice
        /// </summary>
        /// <param name="firmGuid">The unique identifier of the firm that is viewing it's invoice settings</param>
        /// <returns>An IInvoiceSettings object</returns>
        public async Task<IInvoiceSettings> GetInvoiceSettingsAsync(Guid firmGuid)
        {
            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    // The id is matched exactly as 'InvoiceSettings~{firmGuid}', so at most one
                    // row is expected; the first row's document is returned.
                    var result = await Manager.TheCluster.QueryAsync<object>($"SELECT meta().id AS id FROM `{BucketName}` WHERE meta().id = '{nameof(InvoiceSettings)}~{firmGuid}'").ConfigureAwait(false);
                    result.CheckQueryResult();
                    await foreach (dynamic row in result.Rows)
                    {
                        return await GetAsync<InvoiceSettings>((string)row.id).ConfigureAwait(false);
                    }
                    // No matching row means the firm has no settings document yet: null, which
                    // the callers test for.
                    return null;
                case QuerySources.Mobile:
                    using (IWhere query =
                        QueryBuilder.Select(SelectResult.Expression(Meta.ID)).From(DataSource.Database(Database))
                            .Where(Meta.ID.EqualTo(Expression.String($"{nameof(InvoiceSettings)}~{firmGuid}"))))
                    {
                        var results = await query.ExecuteAsync().ConfigureAwait(false);
                        foreach (var row in results)
                        {
                            // Returns the first matching document; the loop is used only to reach
                            // that row.
                            return Get<InvoiceSettings>(row.GetId());
                        }
                    }
                    return null;
            }
            // Reached only when the query source is neither case.
            return null;
        }

        /// <summary>
        /// Returns false without saving when the settings object is not an InvoiceSettings, which
        /// includes null. Otherwise it returns the result of SaveAsync.
        /// </summary>
        public async Task<bool> SaveInvoiceSettingsAsync(IInvoiceSettings settings)
        {
            return settings is InvoiceSettings settingsIn && await SaveAsync(settingsIn).ConfigureAwait(false);
        }
    }
}
