/*
 * One payment recorded against a Header and embedded in that header's document. It reads and
 * writes amount, an optional date and a reference, and strips its identity keys before returning
 * the document.
 */
using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data.Accounting;
using System;

namespace Elravan.Couchbase.Accounting
{
    public class Payment : CouchbaseDocumentCreateModifyOwned<Header>, IPayment
    {
        public Payment(Header owner)
            : base(owner, "Payment")
        {
            // HeaderId is fixed at construction from the owner's RowId.
            this.HeaderId = owner.RowId;
        }

        public Guid HeaderId { get; }

        public double Amount { get; set; }

        public DateTimeOffset? PaymentDate { get; set; }

        public string Reference { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            this.BaseFromDocument(doc);

            this.Amount = doc.GetDouble(nameof(this.Amount));
            // PaymentDate is nullable and is read with GetDateOptional, so a document without a
            // date gives null.
            this.PaymentDate = doc.GetDateOptional(nameof(this.PaymentDate));
            this.Reference = doc.GetString(nameof(this.Reference));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.HeaderId), this.HeaderId);
            doc.SetDouble(nameof(this.Amount), this.Amount);
            doc.SetDate(nameof(this.PaymentDate), this.PaymentDate);
            doc.SetString(nameof(this.Reference), this.Reference);
            // The removals run last, so HeaderId, set a few lines above, is absent from the
            // returned dictionary, along with RowId and Type.
            doc.Remove(nameof(this.RowId));
            doc.Remove(nameof(this.HeaderId));
            doc.Remove(nameof(this.Type));

            return doc;
        }
    }
}
