/*
 * Looks up a firm's invoice settings document by its ID. It reads either from a Couchbase server
 * bucket or from a local Couchbase Lite database, depending on GetQuerySource. Each branch returns
 * the first matching document, and the method returns null if nothing matches.
 */
using Couchbase.Lite.Query;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.User;
using Elravan.Couchbase.Accounting;
using Elravan.Document;
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Elravan.Couchbase
{
    /// <summary>
    /// Provides a <see cref="IDatabaseCoreBase"/> implementation for core and user documents.
    /// </summary>
    public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
    {
        /// <summary>
        /// Asynchronously gets the firm <see cref="IInvoiceSettings"/> object from the database for the specified firm.
        /// </summary>
        /// <param name="firmGuid">The firm unique identifier.</param>
        /// <returns>When the task completes successfully, contains an <see cref="IInvoiceSettings"/> object that was returned by the database.</returns>
        public async Task<IInvoiceSettings> GetFirmInvoiceSettingsAsync(Guid firmGuid)
        {
            switch (GetQuerySource())
            {
                case QuerySources.Couchbase:
                    // The LIKE pattern with a trailing % matches any ID that starts with the type
                    // name, a tilde and the firm GUID, so IDs with extra suffixes also match.
                    var result_InvoiceSettings = await Manager.TheCluster.QueryAsync<dynamic>($"SELECT meta().id AS id FROM `{BucketName}` WHERE meta().id LIKE '{nameof(InvoiceSettings)}~{firmGuid}%'").ConfigureAwait(false);
                    QueryHelpers.CheckQueryResult(result_InvoiceSettings);
                    await foreach (dynamic row_InvoiceSettings in result_InvoiceSettings.Rows)
                    {
                        InvoiceSettings invoiceSettings_InvoiceSettings = await GetAsync<InvoiceSettings>((string)row_InvoiceSettings.id).ConfigureAwait(false);
                        // The logo is stored as a blob beside the document and is loaded
                        // separately; Logo becomes null when no blob is returned.
                        invoiceSettings_InvoiceSettings.Logo = GetBlobFromServer(invoiceSettings_InvoiceSettings, nameof(InvoiceSettings.Logo))?.Content;
                        // Returning inside the loop keeps only the first row, and the query sets
                        // no order.
                        return invoiceSettings_InvoiceSettings;
                    }
                    break;
                case QuerySources.CouchbaseLite:
                    using (var query_InvoiceSettings = QueryBuilder
                        .Select(SelectResult.Expression(Meta.ID))
                        .From(DataSource.Database(Database))
                        .Where(Meta.ID.Like(Expression.String($"{nameof(InvoiceSettings)}~{firmGuid}"))))
                    {
                        var results_InvoiceSettings = await query_InvoiceSettings.ExecuteAsync().ConfigureAwait(false);

                        // Only the first row is used, and no logo blob is loaded on this path.
                        foreach (var row_InvoiceSettings in results_InvoiceSettings)
                            return Get<InvoiceSettings>(row_InvoiceSettings.GetId());
                    }
                    break;
            }

            return null;
        }
    }
}
