/*
 * Sums the Total of each item in a line-item list; an empty list gives 0.
 */
using System.Linq;

namespace Elravan.API.Data.Accounting
{
    public static class ILineItemListExtensions
    {
        public static double TotalAmount<T>(this ILineItemList<T> list)
            where T : ILineItem
        {
            return list.Select(item => item.Total()).Sum();
        }
    }
}
