/*
 * Stores one firm's invoice settings as a single Couchbase Lite document whose Id is built from
 * FirmGuid. The logo image is kept out of JSON and mapping and is written as a PNG blob. When read
 * back it is taken either from an "_attachments" dictionary or from a top-level blob, whichever
 * form the document has.
 */
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data.Accounting;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elravan.Couchbase.Accounting
{
    public class InvoiceSettings : CouchbaseDocumentCreateModify, IInvoiceSettings
    {
        public InvoiceSettings()
            : base("InvoiceSettings")
        {
        }

        /// <summary>
        /// The Id depends only on FirmGuid, so two settings objects for the same firm resolve to
        /// the same document.
        /// </summary>
        public override string Id => $"InvoiceSettings~{this.FirmGuid}";

        public Guid FirmGuid { get; set; }

        public string RemitToAddress { get; set; }

        public string RemitToAddressSingleLine { get; set; }

        public string BusinessPhone { get; set; }

        public string BusinessFax { get; set; }

        public string CustomerMessage { get; set; }

        public string TermsAndConditions { get; set; }

        public PaymentAcceptanceTypes PaymentsAccepted { get; set; }

        public InvoiceTerms DefaultTerms { get; set; }

        /// <summary>
        /// Logo is excluded from JSON serialization and from mapping; it goes into and out of the
        /// document only as a blob.
        /// </summary>
        [JsonIgnore]
        [NotMapped]
        public byte[] Logo { get; set; }

        public override void FromDocument(global::Couchbase.Lite.IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            this.FirmGuid = doc.GetGuidRequired(nameof(this.FirmGuid));
            this.RemitToAddress = doc.GetString(nameof(this.RemitToAddress));
            this.RemitToAddressSingleLine = doc.GetString(nameof(this.RemitToAddressSingleLine));
            this.BusinessPhone = doc.GetString(nameof(this.BusinessPhone));
            this.BusinessFax = doc.GetString(nameof(this.BusinessFax));
            this.CustomerMessage = doc.GetString(nameof(this.CustomerMessage));
            this.TermsAndConditions = doc.GetString(nameof(this.TermsAndConditions));
            this.PaymentsAccepted = (PaymentAcceptanceTypes)doc.GetInt(nameof(this.PaymentsAccepted));
            this.DefaultTerms = (InvoiceTerms)doc.GetInt(nameof(this.DefaultTerms));
            // When "_attachments" exists, the logo is looked up there under the key "blob_/Logo",
            // and the top-level Logo key is ignored even if it is present.
            if (doc.Contains("_attachments"))
            {
                var attachments = doc.GetDictionary("_attachments");
                if (attachments != null)
                    this.Logo = attachments.GetBlob("blob_/" + nameof(this.Logo))?.Content;
            }
            else
                this.Logo = doc.GetBlob(nameof(this.Logo))?.Content;
        }

        public override global::Couchbase.Lite.MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.FirmGuid), this.FirmGuid);
            doc.SetString(nameof(this.RemitToAddress), this.RemitToAddress);
            doc.SetString(nameof(this.RemitToAddressSingleLine), this.RemitToAddressSingleLine);
            doc.SetString(nameof(this.BusinessPhone), this.BusinessPhone);
            doc.SetString(nameof(this.BusinessFax), this.BusinessFax);
            doc.SetString(nameof(this.CustomerMessage), this.CustomerMessage);
            doc.SetString(nameof(this.TermsAndConditions), this.TermsAndConditions);
            doc.SetInt(nameof(this.PaymentsAccepted), (int)this.PaymentsAccepted);
            doc.SetInt(nameof(this.DefaultTerms), (int)this.DefaultTerms);
            // The image goes under the "Logo" key, which is the key the else branch of
            // FromDocument reads.
            doc.SetImage(nameof(this.Logo), this.Logo, "image/png");

            doc.SetChannels(this.FirmGuid.ToChannel());

            return doc;
        }
    }
}
