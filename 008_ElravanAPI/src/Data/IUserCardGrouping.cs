/*
 * Places one card, of the kind given by IsUserCard, into one group for an owner firm.
 */
using System;

namespace Elravan.API.Data
{
    public interface IUserCardGrouping : IDataObjectCreateModify, IDataObject
    {
        Guid CardGuid { get; set; }

        Boolean IsUserCard { get; set; }

        Guid GroupGuid { get; set; }

        Guid OwnerFirmGuid { get; set; }
    }
}
