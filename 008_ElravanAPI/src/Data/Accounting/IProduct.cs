using System;

namespace Elravan.API.Data.Accounting
{
    /// <summary>
    /// A product owned by a firm with a taxable flag; Price is nullable, so a product may carry no
    /// price.
    /// </summary>
    public interface IProduct : IDataObjectCreateModify, IDataObject, IActive
    {
        Guid OwnerFirmId { get; set; }

        String ProductName { get; set; }

        String Description { get; set; }

        Double? Price { get; set; }

        Boolean IsTaxable { get; set; }
    }
}
