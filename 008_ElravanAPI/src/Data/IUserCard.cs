/*
 * A card owned by a firm, with an optional nullable ElravanGuid.
 */
using System;

namespace Elravan.API.Data
{
    public interface IUserCard : ICard, IDataObject
    {
        Guid? ElravanGuid { get; set; }

        Guid OwnerFirmGuid { get; set; }
    }
}
