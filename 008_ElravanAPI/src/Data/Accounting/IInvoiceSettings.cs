/*
 * Per-firm invoice defaults keyed by FirmGuid: remit-to details, logo bytes, message and terms
 * text, accepted payment kinds and default terms.
 */
using System;

namespace Elravan.API.Data.Accounting
{
    public interface IInvoiceSettings : IDataObjectCreateModify, IDataObject
    {
        Guid FirmGuid { get; set; }

        String RemitToAddress { get; set; }

        String RemitToAddressSingleLine { get; set; }

        String BusinessPhone { get; set; }

        String BusinessFax { get; set; }

        Byte[] Logo { get; set; }

        String CustomerMessage { get; set; }

        String TermsAndConditions { get; set; }

        /// <summary>
        /// A flags value, so kinds combine, e.g. Check | Discover = 9.
        /// </summary>
        PaymentAcceptanceTypes PaymentsAccepted { get; set; }

        InvoiceTerms DefaultTerms { get; set; }
    }
}
