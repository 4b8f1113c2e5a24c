/*
 * Product, invoice and invoice-settings operations of DatabaseCore, each choosing between the
 * remote Couchbase cluster and the local Couchbase Lite database. The local searches query only
 * for matching ids and then load each document in full through the typed getters. The server
 * product search instead maps rows straight to Product. Invoice settings are keyed by firm guid.
 * On the server path the logo travels apart from the settings document: it is stripped before the
 * save and uploaded as a blob, then fetched back into Logo on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Query;

using DorvaLix.Couchbase;
using Elravan.Couchbase.Data;
using Elravan.API.Search;
using Elravan.API.Data.Accounting;
using DorvaLix.Core;
using Elravan.Couchbase.Accounting;

using static Couchbase.Lite.Query.QueryBuilder;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore
    {
        #region Posting

        /// <summary>
        /// Reports whether a header document of the product's owner firm has a line item that
        /// carries the product's name. The server path is not supported and throws.
        /// </summary>
        public bool IsProductInUse(IProduct product)
        {
            // Only the local synced source answers. The server source throws, and any other source
            // reports false.
            switch (GetQuerySource(false))
            {
                case QuerySources.RemoteServer:
                    throw new NotImplementedException("IsProductInUse is not yet implemented (for Server)!");

                case QuerySources.Synced:
                    // Count is an aggregate, so the query yields a single row. Its Count is the
                    // number of the owner firm's headers with a line item whose Description equals
                    // ProductName exactly; for example, "Widget" does not match a line item
                    // "widget".
                    using (var query = Select(SelectResult.Expression(Function.Count(Expression.Property(Keys.RowId)))
                        .As("Count"))
                        .From(DataSource.Database(this.Database))
                        .Where(CreateDocumentTypeIdFilter("Header").And(Expression.Property("OwnerFirmId").EqualTo(Expression.String(product.OwnerFirmId.ToString())))
                            .And(ArrayExpression.Any(ArrayExpression.Variable("li")).In(Expression.Property("LineItems"))
                                .Satisfies(ArrayExpression.Variable("li.Description").EqualTo(Expression.String(product.ProductName))))))
                    {
                        foreach(var row in query.Execute())
                        {
                            var value = row.GetInt("Count");
                            if (value > 0)
                            {
                                return true;
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Find a product based on particular search options.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<IEnumerable<IProduct>> FindProductsAsync(ProductOptions options)
        {
            List<IProduct> products = new List<IProduct>();

            switch(GetQuerySource(false))
            {
                case QuerySources.RemoteServer:
                    var qryOptions = new QueryOptions();

                    // The owner-firm parameter is bound only when the user has a firm and IsAll is
                    // false. With IsAll set, no firm condition is added to any part of the query.
                    if (this.Manager.User?.FirmGuid != null && !options.IsAll)
                    {
                        qryOptions.Parameter($"${Keys.OwnerFirmId}", $"{this.Manager.User?.FirmGuid}");
                    }

                    string qry = $"SELECT * FROM {this.Manager.CoreCB.BucketName} p" +
                        $"\r\n\t\t\t\t\tWHERE meta().id LIKE '{API.Data.Accounting.Product.IdPrefix}%'";
                    if (this.Manager.User?.FirmGuid != null && !options.IsAll)
                    {
                        qry += $" AND p.OwnerFirmId = $OwnerFirmId";
                    }
                    else if (!options.IsAll)
                    {
                        qry += $" AND p.FirmId = $FirmId";
                        qryOptions = qryOptions.Parameter($"${Keys.FirmId}", $"{this.Manager.User?.FirmGuid}");
                    }

                    // Without a name, only the core bucket is queried. With one, the same product
                    // query is repeated against the EBook bucket and combined by UNION, with $Name
                    // bound once and used in both halves.
                    if (options.Name != null)
                    {
                        // Both the stored Name and the search text are upper-cased, so the match
                        // ignores case.
                        qry += $" AND UPPER(p.Name) LIKE '%' || UPPER($Name) || '%'" +
        $"\r\n\t UNION" +
        $"\r\n\t SELECT * FROM {this.Manager.EBookCB.BucketName} p" +
        $"\r\n\t\t WHERE meta().id LIKE '{API.Data.Accounting.Product.IdPrefix}%'";
                        if (this.Manager.User?.FirmGuid != null && !options.IsAll)
                        {
                            qry += $" AND p.OwnerFirmId = $OwnerFirmId";
                        }
                        else if (!options.IsAll)
                        {
                            qry += $" AND p.FirmId = $FirmId";
                        }
                        // The second half repeats the contains match of the first, so both buckets
                        // are filtered by the same pattern.
                        qry  +=
        $"\r\n\t\t AND UPPER(p.Name) LIKE '%' || UPPER($Name) || '%'";
                        qryOptions = qryOptions.Parameter("$Name", options.Name);
                    }

                    // Server rows are deserialized directly into Product instead of being reloaded
                    // by id as on the local path.
                    var res = await this.Manager.TheCluster.QueryAsync<Product>(qry, qryOptions);
                    QueryHelpers.CheckQueryResult(res);
                    if (res != null)
                    {
                        products.AddRange(await res.Rows.ToListAsync());
                    }
                    break;
                case QuerySources.Synced:
                    // Locally, the base condition comes from CreateOwnerFirmIdFilter with the
                    // product id prefix and this database's id, and the name filter then narrows
                    // it.
                    var where = CreateOwnerFirmIdFilter(Product.IdPrefix, this.Database.Id);

                    // Both sides are upper-cased with invariant rules, so the name "ab" becomes
                    // the pattern '%AB%' and matches a stored name "Tabs".
                    if (options.Name != null)
                    {
                        where = where.And(Function.Upper(Expression.Property(Keys.Name)).Like(
                            Expression.String("%" + options.Name.ToUpperInvariant() + "%")));
                    }

                    var query = Select(SelectResult.Expression(Meta.ID), SelectResult.All()).From(DataSource.Database(this.Database)).Where(where);
                    // Each id is reloaded through GetProduct, and ids that no longer load are
                    // skipped.
                    foreach(var row in query.Execute())
                    {
                        var product = GetProduct(row.GetString("id"));
                        if (product != null)
                        {
                            products.Add(product);
                        }
                    }
                    break;
                default:
                    break;
            }
            return products;
        }
        #endregion

        #region Presentation

        /// <summary>
        /// Find all headers based on particular search options.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<IEnumerable<IHeaderBase>> FindInvoicesAsync(InvoiceSearchOptions options)
        {
            List<IHeaderBase> results = new List<IHeaderBase>();

            switch (GetQuerySource(false))
            {
                case QuerySources.RemoteServer:
                    // The server source returns an empty list.
                    break;

                case QuerySources.Synced:
                    // The option filter is built for the four invoice-like types. It is then
                    // joined with an id-prefix filter for DocumentType, or for all headers when
                    // DocumentType is null.
                    var where = options.GetFilter(typeof(Invoice), typeof(RentalInvoice),
                        typeof(Credit), typeof(Debit));

                    // initiate selection with select clause
                    var selection = Select(SelectResult.Expression(Meta.ID),
                            SelectResult.Expression(Expression.Property(Keys.Type)),
                            SelectResult.Expression(Expression.Property(Keys.Total)))
                        // set data sources
                        .From(DataSource.Database(this.Database))

                        // set the conditions
                        .Where(where.And(CreateDocumentTypeIdFilter(options.DocumentType == null ?
                                Header.IdPrefix : options.DocumentType.IdPrefix)));

                    // perform the query
                    var rs = await selection.ExecuteAsync();

                    var inv = default(IHeaderBase);

                    foreach (var row in rs)
                    {
                        // The Type column picks which typed loader reads the row's id from column
                        // 0.
                        switch (row.GetString(Keys.Type))
                        {
                            case (string)Invoice.DocumentType:
                                inv = await this.GetInvoiceAsync(row.GetString(0)!);
                                break;

                            case (string)RentalInvoice.DocumentType:
                                inv = await this.GetRentalInvoiceAsync(row.GetString(0)!);
                                break;

                            case (string)Credit.DocumentType:
                                inv = await this.GetCreditAsync(row.GetString(0)!);
                                break;

                            case (string)Debit.DocumentType:
                                inv = await this.GetDebitAsync(row.GetString(0)!);
                                break;
                        }
                        if (inv != null)
                        {
                            // The amount bounds are checked on the loaded document's Total, not
                            // the queried column, and both are inclusive. FromAmount 100 and
                            // ToAmount 500 keep totals of 100 and 500 but drop 99.99 and 500.01,
                            // and a null bound does not restrict.
                            if (options.FromAmount == null || inv.Total >= options.FromAmount.Value)
                            {
                                if (options.ToAmount == null || inv.Total <= options.ToAmount.Value)
                                {
                                    results.Add(inv);
                                }
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
            return results;
        }
        #endregion

        #region Settings

        /// <summary>
        /// Get the settings for the logged in firm.
        /// </summary>
        /// <returns></returns>
        public async Task<IInvoiceSettings?> GetInvoiceSettingsAsync(Guid firmGuid)
        {
            // There is one settings document per firm, keyed by the settings prefix plus the firm
            // guid.
            var id = InvoiceSettings.IdPrefix + firmGuid.ToString();

            // The server path is taken only when the server is both enabled and reachable.
            // Otherwise, and also when no settings document is found, the settings are read by the
            // same id below.
            if (this.Manager.UseServer && this.IsServerAvailable)
            {
                var settings = this.Get<InvoiceSettings>(id);

                if (settings != null)
                {
                    // The predicate passed with the logo request is true when the local copy has
                    // no modification date, or when the remote copy is dated later. A non-null
                    // result replaces Logo on the returned settings.
                    var d = await GetFileFromServerAsync(id, "Logo", "Logo", (local, remote) => !local.DateModified.HasValue || (remote.DateModified.HasValue && remote.DateModified > local.DateModified))
                        .ConfigureAwait(false);
                    if (d != null)
                        settings.Logo = d;
                    return (IInvoiceSettings)settings;
                }
            }
            return this.Get<InvoiceSettings>(id);
        }

        public async Task<bool> SaveInvoiceSettingsAsync(IInvoiceSettings settings)
        {
            // Only the concrete InvoiceSettings can be saved. Any other implementation, or null,
            // returns false without saving.
            var settingsIn = settings as InvoiceSettings;
            if (settingsIn == null)
            {
                return false;
            }

            if (this.Manager.UseServer && this.IsServerAvailable)
            {
                // The logo is taken off before saving, so the document is stored without it, and
                // the caller's object keeps Logo null afterwards. If the save fails, nothing is
                // uploaded.
                var data = settingsIn.Logo;
                settingsIn.Logo = null;
                if (!this.Save(settingsIn))
                {
                    return false;
                }

                if (data != null)
                {
                    // The detached bytes go to SaveBlobToServerAsync as an image/png Blob under
                    // the name Logo, the same name GetInvoiceSettingsAsync asks for.
                    await SaveBlobToServerAsync(settingsIn.Id, new Blob("image/png", data), "Logo").ConfigureAwait(false);
                }
                return true;
            }

            // Off the server path, the settings are saved whole, logo included.
            return this.Save(settingsIn);
        }
        #endregion
    }
}
