/*
 * Totals a line item as quantity times amount, returning 0 for a null item.
 */
namespace Elravan.API.Data.Accounting
{
    public static class ILineItemExtensions
    {
        public static double Total(this ILineItem lineItem)
        {
            double? quantity = lineItem?.Quantity;
            double? amount = lineItem?.Amount;

            return quantity * amount ?? 0f;
        }
    }
}
