/*
 * Builds a GenericCard from any ICard by assigning each data field one by one, giving a single
 * concrete type to pass on or serialize.
 */
namespace Elravan.API.Data
{
    public static class GenericCardExtensions
    {
        public static GenericCard ToGeneric(this ICard card)
        {
            // Group and City are not assigned and stay null, so a caller that needs them must read
            // the source card. A null card throws on the first property read.
            return new GenericCard
            {
                RowId = card.RowId,
                GroupGuid = card.GroupGuid,
                CardName = card.CardName,
                Volume = card.Volume,

                Address1 = card.Address1,
                Address2 = card.Address2,
                CityGuid = card.CityGuid,
                CityName = card.CityName,
                StateGuid = card.StateGuid,
                StateName = card.StateName,
                StateAbbr = card.StateAbbr,
                PostalCode = card.PostalCode,
                CountryGuid = card.CountryGuid,
                CountryName = card.CountryName,

                ContactName = card.ContactName,
                Phone = card.Phone,
                AltPhone = card.AltPhone,
                MobilePhone = card.MobilePhone,
                Fax = card.Fax,
                Email = card.Email,
                Website = card.Website,
                Notes = card.Notes,
                AddressFull = card.AddressFull,
                CityNameStateAbbr = card.CityNameStateAbbr
            };
        }
    }
}
