/*
 * Maps a firm's catalog product to a Couchbase Lite document. The Id combines the owner firm and
 * RowId, and the channel comes from OwnerFirmId, as it does for invoice headers.
 */
using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data.Accounting;
using System;

namespace Elravan.Couchbase.Accounting
{
    public class Product : CouchbaseDocumentCreateModify, IProduct
    {
        public Product()
            : base("Product")
        {
        }

        /// <summary>
        /// Product~{OwnerFirmId}~{RowId} keeps products of different firms apart even if their
        /// RowIds were equal, and it changes if either value changes after a save.
        /// </summary>
        public override string Id => $"Product~{OwnerFirmId}~{RowId}";

        public Guid OwnerFirmId { get; set; }

        public string ProductName { get; set; }

        public string Description { get; set; }

        public double? Price { get; set; }

        public bool IsTaxable { get; set; }

        public bool IsActive { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            // OwnerFirmId is the only field read with a Required getter.
            this.OwnerFirmId = doc.GetGuidRequired(nameof(this.OwnerFirmId));
            this.ProductName = doc.GetString(nameof(this.ProductName));
            this.Description = doc.GetString(nameof(Description));
            // Price is nullable both ways: GetDoubleOptional reads it and SetDouble writes it, so
            // a product with no price keeps null rather than becoming 0.
            this.Price = doc.GetDoubleOptional(nameof(this.Price));
            this.IsTaxable = doc.GetBoolean(nameof(IsTaxable));
            this.IsActive = doc.GetBoolean(nameof(this.IsActive));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.OwnerFirmId), this.OwnerFirmId);
            doc.SetString(nameof(this.ProductName), this.ProductName);
            doc.SetString(nameof(this.Description), this.Description);
            doc.SetDouble(nameof(this.Price), this.Price);
            doc.SetBoolean(nameof(this.IsTaxable), this.IsTaxable);
            doc.SetBoolean(nameof(this.IsActive), this.IsActive);

            // Setting the channel from OwnerFirmId groups every product of a firm with that firm's
            // other documents.
            doc.SetChannels(this.OwnerFirmId.ToChannel());

            return doc;
        }
    }
}
