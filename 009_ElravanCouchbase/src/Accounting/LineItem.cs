/*
 * One invoice line kept inside its Header's document. It reads and writes description, amount and
 * quantity, takes HeaderId from the owner passed in, and strips its identity keys on output.
 */
using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data.Accounting;
using System;

namespace Elravan.Couchbase.Accounting
{
    public class LineItem : CouchbaseDocumentCreateModifyOwned<Header>, ILineItem
    {
        public LineItem(Header owner)
            : base(owner, "LineItem")
        {
            // HeaderId is fixed at construction from the owner's RowId, so the owner's RowId must
            // already be set when a LineItem is built.
            this.HeaderId = owner.RowId;
        }

        public Guid HeaderId { get; }

        public string Description { get; set; }

        public double Amount { get; set; }

        public short Quantity { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            this.BaseFromDocument(doc);

            this.Description = doc.GetString(nameof(this.Description));
            this.Amount = doc.GetDouble(nameof(this.Amount));
            // Quantity is stored as an int and narrowed to short on read.
            this.Quantity = (short)doc.GetInt(nameof(this.Quantity));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetString(nameof(this.Description), this.Description);
            doc.SetDouble(nameof(this.Amount), this.Amount);
            doc.SetInt(nameof(this.Quantity), this.Quantity);
            // RowId, HeaderId and Type are removed from the item's dictionary; on read, HeaderId
            // comes back from the owner passed to the constructor.
            doc.Remove(nameof(this.RowId));
            doc.Remove(nameof(this.HeaderId));
            doc.Remove(nameof(this.Type));

            return doc;
        }
    }
}
