/*
 * Computes invoice figures and display text from invoice headers, and creates new headers. Balance
 * due is the line items' total, each quantity times amount, minus the payments' sum, and
 * HasPayments, IsPastDue and DaysOld all build on it; the untyped BalanceDue reaches the typed one
 * through dynamic dispatch. FullAddress and CompanyNameAddress join address parts into multi-line
 * text, and CreateInvoiceAsync fills a fresh header from the manager, the firm's invoice settings
 * and the card.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using DorvaLix.Core;

using Elravan.API.Search;

namespace Elravan.API.Data.Accounting
{
    public static class IHeaderExtensions
    {
        public static string InvoiceTypeName(this IHeaderBase header)
        {
            return header.InvoiceType.GetDescription();
        }

        public static bool AcceptsPayments(this IHeaderBase header)
        {
            // A null header does not accept payments; otherwise only the Invoice type does.
            if (header == null)
            {
                return false;
            }

            return header.InvoiceType == InvoiceTypes.Invoice;
        }

        public static double BalanceDue<I, P>(this IHeader<I, P> header)
            where I : ILineItem
            where P : IPayment
        {
            // Example: one line of 2 × 10.0 and one payment of 15.0 leave 5.0; overpayment gives a
            // negative balance.
            return header.LineItems.TotalAmount() - header.Payments.PaymentAmount();
        }

        /// <summary>
        /// The item and payment types are resolved at run time from the IHeader&lt;I, P&gt;
        /// interface the header actually implements.
        /// </summary>
        public static double BalanceDue(this IHeaderBase header)
        {
            return TypedBalanceDue((dynamic)header);
        }

        private static double TypedBalanceDue<I, P>(IHeader<I, P> header)
            where I : ILineItem
            where P : IPayment
        {
            return header.BalanceDue();
        }

        public static bool HasPayments<I, P>(this IHeader<I, P> header) where I : ILineItem where P : IPayment
        {
            // True only when payments exist and their sum is positive, since only then does the
            // balance fall below the items' total.
            return header.Payments.Count > 0 && header.BalanceDue() < header.LineItems.TotalAmount();
        }

        public static DateTimeOffset? DueBy(this IHeaderBase header)
        {
            // Terms is cast to a day count, so terms whose integer value is 30 put the due date 30
            // days after the invoice date.
            return header.InvoiceDate.AddDays((int)header.Terms);
        }

        public static bool IsPastDue<I, P>(this IHeader<I, P> header)
            where I : ILineItem
            where P : IPayment
        {
            // Past due needs a positive balance, the Invoice type, and a due date strictly before
            // today's date, so an invoice due today is not yet past due.
            if (header.BalanceDue() <= 0)
            {
                return false;
            }

            if (header.InvoiceType != InvoiceTypes.Invoice)
            {
                return false;
            }

            return header.DueBy() < DateTimeOffset.Now.Date;
        }

        public static DaysOld DaysOld<I, P>(this IHeader<I, P> header)
            where I : ILineItem
            where P : IPayment
        {
            // A zero balance is always Current however old the invoice; the test is an exact
            // equality.
            if (header.BalanceDue() == 0f)
            {
                return Search.DaysOld.Current;
            }

            // Whole days since the invoice date, truncated: 45.9 days gives 45 and so Sixty; over
            // 90 days, or a future invoice date giving a negative count, gives Other.
            int days = (int)(DateTimeOffset.Now.Subtract(header.InvoiceDate).TotalDays);

            if (days >= 0 && days <= 30)
            {
                return Search.DaysOld.Current;
            }
            else if (days > 30 && days <= 60)
            {
                return Search.DaysOld.Sixty;
            }
            else if (days > 60 && days <= 90)
            {
                return Search.DaysOld.Ninety;
            }

            return Search.DaysOld.Other;
        }

        public static string FullAddress(this IHeaderBase header)
        {
            StringBuilder _address = new();

            _address.AppendToken(header.Address1, Environment.NewLine);
            _address.AppendToken(header.Address2, Environment.NewLine);
            StringBuilder _city = new();

            _city.Append(header.CityName);
            _city.AppendToken(header.StateName, ", ");
            _city.AppendToken(header.PostalCode, "  ");
            _address.AppendToken(_city.ToString(), Environment.NewLine);

            // The country line is left out when blank or exactly "USA", compared case-sensitively.
            if (!string.IsNullOrWhiteSpace(header.CountryName) && !header.CountryName.Equals("USA"))
            {
                _address.AppendToken(header.CountryName, Environment.NewLine);
            }

            return _address.ToString();
        }

        public static string CompanyNameAddress(this IHeaderBase header)
        {
            StringBuilder info = new();

            if (!string.IsNullOrWhiteSpace(header.ContactName))
            {
                info.AppendFormat("Attn: {0}", header.ContactName);
            }

            info.AppendToken(header.CompanyName, Environment.NewLine);

            info.AppendToken(header.FullAddress(), Environment.NewLine);

            return info.ToString();
        }

        public static async Task<H> CreateInvoiceAsync<H>(IDatabaseManager manager, Guid firmGuid, Guid cardGuid, bool isUserCard = false)
            where H : IHeaderBase, new()
        {
            // A new header starts as an Invoice dated today's local midnight converted to UTC,
            // with a new RowId and the manager's user, volume letter and current time.
            H header = new()
            {
                RowId = Guid.NewGuid(),
                CardGuid = cardGuid,
                OwnerFirmId = firmGuid,
                IsUserCard = isUserCard,

                CreateUserId = manager.UserId,
                CreateDate = DateTimeOffset.Now,
                Volume = manager.CurrentVolumeLetter,

                InvoiceType = InvoiceTypes.Invoice,
                InvoiceDate = DateTime.Today.ToUniversalTime()
            };

            IInvoiceSettings invoiceSettings = await manager.Core.GetInvoiceSettingsAsync(firmGuid).ConfigureAwait(false);

            // Missing settings or a missing card just leave their fields unset on the header.
            if (invoiceSettings != null)
            {
                header.Message = invoiceSettings.CustomerMessage;
                header.TermsAndConditions = invoiceSettings.TermsAndConditions;
                header.Terms = invoiceSettings.DefaultTerms;
            }

            ICard card = await manager.GetCardAsync(cardGuid, isUserCard).ConfigureAwait(false);

            if (card != null)
            {
                header.CompanyName = card.CardName;
                header.Address1 = card.Address1;
                header.Address2 = card.Address2;
                header.CityName = card.CityName;
                header.StateName = card.StateName;
                header.CountryName = card.CountryName;
                header.PostalCode = card.PostalCode;
                header.Phone = card.Phone;

                header.ContactName = card.ContactName;
                header.ContactEmail = card.Email;
            }

            return header;
        }
    }
}
