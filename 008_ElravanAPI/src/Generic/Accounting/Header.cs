/*
 * Defines a plain, settable invoice header that implements the accounting header interface over
 * the generic LineItem and Payment types, plus ToGeneric conversions that copy any header
 * implementation into it. InvoiceTypeName, CompanyNameAddress and AcceptsPayments are computed
 * through IHeaderExtensions from the fields set on the instance. HasPayments is true as soon as
 * the Payments list has any entry.
 */
using System;
using Elravan.API.Data.Accounting;

namespace Elravan.API.Generic.Accounting
{
	public class Header : IHeader<LineItem, Payment>
	{
		public Guid RowId { get; set; }
		public DateTimeOffset CreateDate { get; set; }
		public Guid CreateUserId { get; set; }
		public DateTimeOffset? ModifyDate { get; set; }
		public Guid? ModifyUserId { get; set; }

		public Guid OwnerFirmId { get; set; }
		public Guid CardGuid { get; set; }
		public bool IsUserCard { get; set; }
		public DateTimeOffset InvoiceDate { get; set; }
		public string InvoiceNumber { get; set; }
		public InvoiceTypes InvoiceType { get; set; }
		public string InvoiceTypeName => IHeaderExtensions.InvoiceTypeName(this);
		public InvoiceTerms Terms { get; set; }

		/// <summary>
		/// Both lists are created with the header and can't be replaced, so ToGeneric fills them
		/// with Add.
		/// </summary>
		public ILineItemList<LineItem> LineItems { get; } = new LineItemList();
		public IPaymentList<Payment> Payments { get; } = new PaymentList();

		public string CreateUserName { get; set; }
		public string CompanyName { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string CityName { get; set; }
		public string StateName { get; set; }
		public string CountryName { get; set; }
		public string PostalCode { get; set; }
		public string CompanyNameAddress => IHeaderExtensions.CompanyNameAddress(this);
		public string Phone { get; set; }
		public string ContactName { get; set; }
		public string ContactEmail { get; set; }
		public string PoNumber { get; set; }
		public string Volume { get; set; }
		public string Message { get; set; }
		public string TermsAndConditions { get; set; }
		public bool HasPayments => Payments.Count > 0;
		public bool AcceptsPayments => IHeaderExtensions.AcceptsPayments(this);

		/// <summary>
		/// Always throws NotSupportedException.
		/// </summary>
		public IHeaderBase Copy()
		{
			throw new NotSupportedException();
		}
	}

	public static class HeaderHelpers
	{
		public static Header ToGeneric<L, P>(this IHeader<L, P> header) where
			L : ILineItem where
			P : IPayment
		{
			// The cast to IHeaderBase selects the non-generic overload, which copies the scalar
			// fields. Each line item and payment is then converted into a new generic object and
			// added in the original order.
			var header2 = ((IHeaderBase)header).ToGeneric();

			foreach (L item in header.LineItems)
				header2.LineItems.Add(item.ToGeneric());

			foreach (P payment in header.Payments)
				header2.Payments.Add(payment.ToGeneric());

			return header2;
		}

		/// <summary>
		/// Copies only the header's own fields. LineItems and Payments stay empty, and the computed
		/// properties are not copied but are derived from the copied fields.
		/// </summary>
		public static Header ToGeneric(this IHeaderBase header)
		{
			return new Header
			{
				RowId = header.RowId,
				CreateDate = header.CreateDate,
				CreateUserId = header.CreateUserId,
				ModifyDate = header.ModifyDate,
				ModifyUserId = header.ModifyUserId,
				OwnerFirmId = header.OwnerFirmId,
				CardGuid = header.CardGuid,
				IsUserCard = header.IsUserCard,
				InvoiceDate = header.InvoiceDate,
				InvoiceNumber = header.InvoiceNumber,
				InvoiceType = header.InvoiceType,
				Terms = header.Terms,
				CreateUserName = header.CreateUserName,
				CompanyName = header.CompanyName,
				Address1 = header.Address1,
				Address2 = header.Address2,
				CityName = header.CityName,
				StateName = header.StateName,
				CountryName = header.CountryName,
				PostalCode = header.PostalCode,
				Phone = header.Phone,
				ContactName = header.ContactName,
				ContactEmail = header.ContactEmail,
				PoNumber = header.PoNumber,
				Volume = header.Volume,
				Message = header.Message,
				TermsAndConditions = header.TermsAndConditions
			};
		}
	}
}
