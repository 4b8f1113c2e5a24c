/*
 * Adds up the Amount of every payment in a list; an empty list gives 0.
 */
using System.Linq;

namespace Elravan.API.Data.Accounting
{
    public static class IPaymentListExtensions
    {
        public static double PaymentAmount<T>(this IPaymentList<T> list)
            where T : IPayment
        {
            return list.Sum(p => p.Amount);
        }
    }
}
