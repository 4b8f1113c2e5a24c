/*
 * A payment against a header through a read-only HeaderId; PaymentDate is nullable, so it may be
 * absent.
 */
using System;

namespace Elravan.API.Data.Accounting
{
    public interface IPayment : IDataObjectCreateModify, IDataObject
    {
        Guid HeaderId { get; }

        Double Amount { get; set; }

        DateTimeOffset? PaymentDate { get; set; }

        String Reference { get; set; }
    }
}
