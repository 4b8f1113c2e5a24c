/*
 * A settable payment that implements IPayment, a list type for it, and ToGeneric, which copies any
 * IPayment field by field into a new Payment. Both the ToGeneric functions here and Header's
 * ToGeneric use these types when they convert a header's payments.
 */
using System;
using System.Collections.Generic;
using Elravan.API.Data.Accounting;

namespace Elravan.API.Generic.Accounting
{
	public class Payment : IPayment
	{
		public Guid RowId { get; set; }
		public DateTimeOffset CreateDate { get; set; }
		public Guid CreateUserId { get; set; }
		public DateTimeOffset? ModifyDate { get; set; }
		public Guid? ModifyUserId { get; set; }

		public Guid HeaderId { get; set; }
		public double Amount { get; set; }
		public DateTimeOffset? PaymentDate { get; set; }
		public string Reference { get; set; }
	}

	public class PaymentList : List<Payment>, IPaymentList<Payment>
	{
	}

	public static class PaymentHelpers
	{
		public static Payment ToGeneric(this IPayment payment)
		{
			return new Payment
			{
				RowId = payment.RowId,
				CreateDate = payment.CreateDate,
				CreateUserId = payment.CreateUserId,
				ModifyDate = payment.ModifyDate,
				ModifyUserId = payment.ModifyUserId,
				HeaderId = payment.HeaderId,
				Amount = payment.Amount,
				PaymentDate = payment.PaymentDate,
				Reference = payment.Reference
			};
		}
	}
}
