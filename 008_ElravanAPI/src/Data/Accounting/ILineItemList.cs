using System.Collections.Generic;

namespace Elravan.API.Data.Accounting
{
    /// <summary>
    /// The line items of an invoice, changed in place through the list members.
    /// </summary>
    public interface ILineItemList<T> : IList<T> where T : ILineItem
    {
    }
}
