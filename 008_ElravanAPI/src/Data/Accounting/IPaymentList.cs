using System.Collections.Generic;

namespace Elravan.API.Data.Accounting
{
    /// <summary>
    /// The payments made against an invoice, changed in place through the list members.
    /// </summary>
    public interface IPaymentList<T> : IList<T> where T : IPayment
    {
    }
}
