/*
 * A settable line item that implements ILineItem, a list type for it, and ToGeneric, which copies
 * any ILineItem field by field. Total is not stored or copied; ILineItemExtensions.Total
 * recomputes it from the copied fields.
 */
using System;
using System.Collections.Generic;
using Elravan.API.Data.Accounting;

namespace Elravan.API.Generic.Accounting
{
	public class LineItem : ILineItem
	{
		public Guid RowId { get; set; }
		public DateTimeOffset CreateDate { get; set; }
		public Guid CreateUserId { get; set; }
		public DateTimeOffset? ModifyDate { get; set; }
		public Guid? ModifyUserId { get; set; }

		public Guid HeaderId { get; set; }
		public string Description { get; set; }
		public double Amount { get; set; }
		public short Quantity { get; set; }
		public double Total => ILineItemExtensions.Total(this);
	}

	public class LineItemList : List<LineItem>, ILineItemList<LineItem>
	{
	}

	public static class LineItemHelpers
	{
		public static LineItem ToGeneric(this ILineItem item)
		{
			return new LineItem
			{
				RowId = item.RowId,
				CreateDate = item.CreateDate,
				CreateUserId = item.CreateUserId,
				ModifyDate = item.ModifyDate,
				ModifyUserId = item.ModifyUserId,
				HeaderId = item.HeaderId,
				Description = item.Description,
				Amount = item.Amount,
				Quantity = item.Quantity
			};
		}
	}
}
