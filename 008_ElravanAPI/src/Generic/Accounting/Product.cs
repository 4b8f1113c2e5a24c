/*
 * A settable product that implements IProduct, and ToGeneric, which copies every listed field of
 * any IProduct into a new Product. Price is nullable, so a product with no price stays null in the
 * copy rather than becoming zero.
 */
using System;
using Elravan.API.Data.Accounting;

namespace Elravan.API.Generic.Accounting
{
	public class Product : IProduct
	{
		public Guid RowId { get; set; }
		public DateTimeOffset CreateDate { get; set; }
		public Guid CreateUserId { get; set; }
		public DateTimeOffset? ModifyDate { get; set; }
		public Guid? ModifyUserId { get; set; }

		public bool IsActive { get; set; }
		public Guid OwnerFirmId { get; set; }
		public string ProductName { get; set; }
		public string Description { get; set; }
		public double? Price { get; set; }
		public bool IsTaxable { get; set; }
	}

	public static class ProductHelpers
	{
		public static Product ToGeneric(this IProduct product)
		{
			return new Product
			{
				RowId = product.RowId,
				CreateDate = product.CreateDate,
				CreateUserId = product.CreateUserId,
				ModifyDate = product.ModifyDate,
				ModifyUserId = product.ModifyUserId,
				IsActive = product.IsActive,
				OwnerFirmId = product.OwnerFirmId,
				ProductName = product.ProductName,
				Description = product.Description,
				Price = product.Price,
				IsTaxable = product.IsTaxable
			};
		}
	}
}
