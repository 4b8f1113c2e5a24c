/*
 * Describes an accounting document header whose InvoiceType marks it as an invoice, purchase order
 * or quote, with its owner firm, the card it refers to, dates, terms, and address and contact text
 * fields. IHeader<L, P> adds line items and payments, each of which points back to the header
 * through its own HeaderId.
 */
using Elravan.API.Data.User;
using System;

namespace Elravan.API.Data.Accounting
{
    /// <summary>
    /// Definition of the root header object
    /// </summary>
    public interface IHeaderBase : IDataObjectCreateModify, IDataObject
    {
        Guid OwnerFirmId { get; set; }

        Guid CardGuid { get; set; }

        Boolean IsUserCard { get; set; }

        DateTimeOffset InvoiceDate { get; set; }

        String InvoiceNumber { get; set; }

        InvoiceTypes InvoiceType { get; set; }

        InvoiceTerms Terms { get; set; }

        String CreateUserName { get; set; }

        String CompanyName { get; set; }

        String Address1 { get; set; }

        String Address2 { get; set; }

        String CityName { get; set; }

        String StateName { get; set; }

        String CountryName { get; set; }

        String PostalCode { get; set; }

        String Phone { get; set; }

        String ContactName { get; set; }

        String ContactEmail { get; set; }

        String PoNumber { get; set; }

        String Volume { get; set; }

        String Message { get; set; }

        String TermsAndConditions { get; set; }

        /// <summary>
        /// Returns IHeaderBase, so a caller holding IHeader&lt;L, P&gt; must cast the copy to reach
        /// LineItems and Payments.
        /// </summary>
        IHeaderBase Copy();
    }

    public interface IHeader<L, P> : IHeaderBase, IDataObjectCreateModify, IDataObject where L : ILineItem where P : IPayment
    {
        ILineItemList<L> LineItems { get; }

        IPaymentList<P> Payments { get; }
    }
}
