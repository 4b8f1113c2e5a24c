/*
 * A LineItem collection owned by one Header. Its explicit Insert and Add forward to the base
 * collection, so calls made through the IList or ICollection interface get the base behavior.
 */
using DorvaLix.Couchbase;
using Elravan.API.Data.Accounting;
using System.Collections.Generic;

namespace Elravan.Couchbase.Accounting
{
    public class LineItemList : DocumentCollectionOwned<Header, LineItem>, ILineItemList<LineItem>
    {
        public LineItemList(Header owner) : base(owner)
        {
        }

        void IList<LineItem>.Insert(int index, LineItem item) => base.Insert(index, item);
        void ICollection<LineItem>.Add(LineItem item) => base.Add(item);
    }
}
