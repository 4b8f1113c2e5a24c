/*
 * Enumerations used by the invoice contracts: the document type, open or paid status, accepted
 * payment kinds, payment terms and list sort orders. Description attributes supply display text,
 * and an empty description leaves NotSet blank. Most of these enums are backed by a byte. The two
 * that are not are PaymentAcceptanceTypes, whose values combine as bit flags, and InvoiceTerms,
 * whose values count days.
 */
using System;
using System.ComponentModel;

namespace Elravan.API.Data.Accounting
{
    /// <summary>
    /// Description
    /// </summary>
    public enum InvoiceTypes : byte
    {
        /// <summary>
        /// Each type also carries DorvaLix.Core CodeValue and CodeName attributes; NotSet has no
        /// CodeValue and shares the Invoice CodeName.
        /// </summary>
        [DorvaLix.Core.CodeValue("\uF658"), DorvaLix.Core.CodeName("color green")]
        Invoice = 73,
        [Description("Purchase Order"), DorvaLix.Core.CodeValue("\uF571"), DorvaLix.Core.CodeName("color yellow")]
        PurchaseOrder = 80,
        [DorvaLix.Core.CodeValue("\uF10E"), DorvaLix.Core.CodeName("color blue")]
        Quote = 81,
        [Description(""), DorvaLix.Core.CodeName("color green")]
        NotSet = 42
    }

    /// <summary>
    /// Description
    /// </summary>
    public enum InvoiceStatuses : byte
    {
        /// <summary>
        /// NotSet uses 42 here just as InvoiceTypes.NotSet does.
        /// </summary>
        Open = 79,
        Paid = 80,
        [Description("")]
        NotSet = 42
    }

    /// <summary>
    /// Each kind is a distinct power of two, so one int holds any mix: Visa | AmericanExpress = 18,
    /// and NotSet = 0 means none.
    /// </summary>
    [Flags]
    public enum PaymentAcceptanceTypes
    {
        NotSet = 0,
        [Description("Checks")]
        Check = 1,
        Visa = 2,
        [Description("Master Card")]
        MasterCard = 4,
        Discover = 8,
        [Description("American Express")]
        AmericanExpress = 16,
    }

    /// <summary>
    /// Description for the new "Terms" for an invoice
    /// </summary>
    public enum InvoiceTerms
    {
        /// <summary>
        /// NotSet and OnReceipt both equal 0 days. Each other value equals the day count in its
        /// description, e.g. Net45 = 45.
        /// </summary>
        [Description("")]
        NotSet = 0,
        [Description("On Receipt")]
        OnReceipt = 0,
        [Description("Net 15")]
        Net15 = 15,
        [Description("Net 30")]
        Net30 = 30,
        [Description("Net 45")]
        Net45 = 45,
        [Description("Net 60")]
        Net60 = 60,
        [Description("Net 90")]
        Net90 = 90,
        [Description("Net 120")]
        Net120 = 120
    }

    /// <summary>
    /// Description for enum "InvoiceSortings"
    /// </summary>
    public enum InvoiceSortings : byte
    {
        /// <summary>
        /// Values are distinct but not in sort order, so comparing two sortings numerically says
        /// nothing about how they rank.
        /// </summary>
        [Description("Date - Newest")]
        DateNewest = 87,
        [Description("Date - Oldest")]
        DateOldest = 79,
        [Description("Company Name")]
        CompanyName = 67,
        [Description("City Name")]
        CityName = 89,
        [Description("State Name")]
        StateName = 83,
        [Description("PO Number")]
        PoNumber = 80,
        Amount = 65,
        [Description("Balance Due")]
        BalanceDue = 66
    }
}
