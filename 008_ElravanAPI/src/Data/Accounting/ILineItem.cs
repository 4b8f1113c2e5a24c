/*
 * One invoice line with description, amount and an Int16 quantity, tied to its header by a
 * read-only HeaderId.
 */
using System;

namespace Elravan.API.Data.Accounting
{
    public interface ILineItem : IDataObjectCreateModify, IDataObject
    {
        Guid HeaderId { get; }

        String Description { get; set; }

        Double Amount { get; set; }

        Int16 Quantity { get; set; }
    }
}
