/*
 * A Payment collection owned by one Header. Its explicit Insert and Add forward to the base
 * collection, so calls made through the IList or ICollection interface get the base behavior.
 */
using DorvaLix.Couchbase;
using Elravan.API.Data.Accounting;
using System.Collections.Generic;

namespace Elravan.Couchbase.Accounting
{
    public class PaymentList : DocumentCollectionOwned<Header, Payment>, IPaymentList<Payment>
    {
        public PaymentList(Header owner) : base(owner)
        {
        }

        void IList<Payment>.Insert(int index, Payment item) => base.Insert(index, item);
        void ICollection<Payment>.Add(Payment item) => base.Add(item);
    }
}
