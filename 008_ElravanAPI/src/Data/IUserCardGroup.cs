/*
 * A card group owned by a firm, with create and modify stamps.
 */
using System;

namespace Elravan.API.Data
{
    public interface IUserCardGroup : ICardGroup, IDataObject, IDataObjectCreateModify
    {
        Guid OwnerFirmGuid { get; set; }
    }
}
