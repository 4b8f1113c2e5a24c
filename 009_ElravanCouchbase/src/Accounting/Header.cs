using Couchbase.Lite;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Elravan.API.Data.Accounting;
using System;
using System.Collections.Generic;

namespace Elravan.Couchbase.Accounting
{
    public class Header : CouchbaseDocumentCreateModify, IHeader<LineItem, Payment>
    {
        public Header()
            : base("Header")
        {
            // Both lists are created here with this header as owner, and their properties are
            // get-only, so FromDocument and Copy fill the same instances rather than replacing
            // them.
            this.LineItems = new LineItemList(this);
            this.Payments = new PaymentList(this);
        }

        public Guid OwnerFirmId { get; set; }

        public Guid CardGuid { get; set; }

        public bool IsUserCard { get; set; }

        public DateTimeOffset InvoiceDate { get; set; }

        public string InvoiceNumber { get; set; }

        public InvoiceTypes InvoiceType { get; set; }

        public InvoiceTerms Terms { get; set; }

        public string CreateUserName { get; set; }

        public string CompanyName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string CityName { get; set; }

        public string StateName { get; set; }

        public string CountryName { get; set; }

        public string PostalCode { get; set; }

        public string Phone { get; set; }

        public string ContactName { get; set; }

        public string ContactEmail { get; set; }

        public string PoNumber { get; set; }

        public string Volume { get; set; }

        public string Message { get; set; }

        public string TermsAndConditions { get; set; }

        public ILineItemList<LineItem> LineItems { get; }

        public IPaymentList<Payment> Payments { get; }

        /// <summary>
        /// The copy takes the header fields through ShallowCopyTo, with a RowId of its own so it is
        /// saved beside the original, and rebuilds each line item with this new header as owner. Only Amount, Quantity and Description are carried over, and
        /// payments are not copied, so the copy starts with an empty payment list.
        /// </summary>
        public IHeaderBase Copy()
        {
            var invoice = new Header();
            this.ShallowCopyTo(invoice, true);
            // RowId is set before any line item is built because each LineItem copies its owner's
            // RowId into HeaderId when it is constructed; built after this line, every copied item
            // points at the new header.
            invoice.RowId = Guid.NewGuid();

            // LineItemList implements ICollection<LineItem>.Add explicitly, so the cast is what
            // reaches that Add, which forwards to the base collection.
            foreach (var item in (IEnumerable<LineItem>)this.LineItems)
                ((ICollection<LineItem>)invoice.LineItems).Add(new LineItem(invoice) { Amount = item.Amount, Quantity = item.Quantity, Description = item.Description });

            return invoice;
        }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            // The base fields are read first; the lists below rely on this header already being
            // filled.
            base.FromDocument(doc, database);

            // Only the two ids use GetGuidRequired; every other field uses the plain getters.
            this.OwnerFirmId = doc.GetGuidRequired(nameof(this.OwnerFirmId));
            this.CardGuid = doc.GetGuidRequired(nameof(this.CardGuid));

            // IsUserCard is read only when the key exists, so a document without it leaves the
            // property at its current value, which is false on a new Header.
            if (doc.Contains(nameof(this.IsUserCard)))
                this.IsUserCard = doc.GetBoolean(nameof(this.IsUserCard));

            this.InvoiceDate = doc.GetDate(nameof(this.InvoiceDate));
            this.InvoiceNumber = doc.GetString(nameof(this.InvoiceNumber));
            this.InvoiceType = (InvoiceTypes)((byte)doc.GetInt(nameof(this.InvoiceType)));
            this.Terms = (InvoiceTerms)doc.GetInt(nameof(this.Terms));
            this.CreateUserName = doc.GetString(nameof(this.CreateUserName));
            this.CompanyName = doc.GetString(nameof(this.CompanyName));
            this.Address1 = doc.GetString(nameof(this.Address1));
            this.Address2 = doc.GetString(nameof(this.Address2));
            this.CityName = doc.GetString(nameof(this.CityName));
            this.StateName = doc.GetString(nameof(this.StateName));
            this.CountryName = doc.GetString(nameof(this.CountryName));
            this.PostalCode = doc.GetString(nameof(this.PostalCode));
            this.Phone = doc.GetString(nameof(this.Phone));
            this.ContactName = doc.GetString(nameof(this.ContactName));
            this.ContactEmail = doc.GetString(nameof(this.ContactEmail));
            this.PoNumber = doc.GetString(nameof(this.PoNumber));
            this.Volume = doc.GetString(nameof(this.Volume));
            this.Message = doc.GetString(nameof(this.Message));
            this.TermsAndConditions = doc.GetString(nameof(this.TermsAndConditions));

            // Both lists are filled with this header as owner and with the database passed
            // through, so each item is rebuilt against this header.
            doc.GetListOwned((IList<LineItem>)this.LineItems, nameof(this.LineItems), database, this);
            doc.GetListOwned((IList<Payment>)this.Payments, nameof(this.Payments), database, this);
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.OwnerFirmId), this.OwnerFirmId);
            doc.SetGuid(nameof(this.CardGuid), this.CardGuid);
            doc.SetBoolean(nameof(this.IsUserCard), this.IsUserCard);
            doc.SetDate(nameof(this.InvoiceDate), this.InvoiceDate);
            doc.SetString(nameof(this.InvoiceNumber), this.InvoiceNumber);
            doc.SetInt(nameof(this.InvoiceType), (int)this.InvoiceType);
            doc.SetInt(nameof(this.Terms), (int)this.Terms);
            doc.SetString(nameof(this.CreateUserName), this.CreateUserName);
            doc.SetString(nameof(this.CompanyName), this.CompanyName);
            doc.SetString(nameof(this.Address1), this.Address1);
            doc.SetString(nameof(this.Address2), this.Address2);
            doc.SetString(nameof(this.CityName), this.CityName);
            doc.SetString(nameof(this.StateName), this.StateName);
            doc.SetString(nameof(this.CountryName), this.CountryName);
            doc.SetString(nameof(this.PostalCode), this.PostalCode);
            doc.SetString(nameof(this.Phone), this.Phone);
            doc.SetString(nameof(this.ContactName), this.ContactName);
            doc.SetString(nameof(this.ContactEmail), this.ContactEmail);
            doc.SetString(nameof(this.PoNumber), this.PoNumber);
            doc.SetString(nameof(this.Volume), this.Volume);
            doc.SetString(nameof(this.Message), this.Message);
            doc.SetString(nameof(this.TermsAndConditions), this.TermsAndConditions);

            // Line items and payments are written as lists inside this document rather than as
            // documents of their own.
            doc.SetList(nameof(this.LineItems), (IList<LineItem>)this.LineItems);
            doc.SetList(nameof(this.Payments), (IList<Payment>)this.Payments);

            // The channel comes from OwnerFirmId, so every header of one firm is placed in the
            // same channel.
            doc.SetChannels(this.OwnerFirmId.ToChannel());

            return doc;
        }
    }
}
