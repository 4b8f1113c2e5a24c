/*
 * A user's favorite card; IsUserCard tells which card kind CardGuid names, and Listing holds the
 * card.
 */
using System;

namespace Elravan.API.Data
{
    public interface IFavorite : IDataObject
    {
        Guid UserId { get; set; }

        Guid CardGuid { get; set; }

        bool IsUserCard { get; set; }

        DateTimeOffset CreateDate { get; set; }

        ICard Listing { get; set; }
    } 
}
