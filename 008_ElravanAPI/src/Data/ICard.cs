using System;

namespace Elravan.API.Data
{
    /// <summary>
    /// Represents files such as Funeral Homes, Cemeteries, Airports, etc.
    /// </summary>
    public interface ICard : IDataObject
    {
        /// <summary>
        /// GroupGuid and Group describe the same group, so keep the two consistent.
        /// </summary>
        Guid GroupGuid { get; set; }

        ICardGroup Group { get; set; }

        string CardName { get; set; }

        string Volume { get; set; }

        string Address1 { get; set; }

        string Address2 { get; set; }

        /// <summary>
        /// Will NEVER be null.
        /// atual City will be an 'UNKNOWN' is null is supplied in the setter
        /// </summary>
        Guid? CityGuid { get; set; }

        string CityName { get; set; }

        ICity City { get; set; }

        Guid? StateGuid { get; set; }

        string StateName { get; set; }

        string StateAbbr { get; set; }

        string PostalCode { get; set; }

        Guid? CountryGuid { get; set; }

        string CountryName { get; set; }

        string ContactName { get; set; }

        string Phone { get; set; }

        string AltPhone { get; set; }

        string MobilePhone { get; set; }

        string Fax { get; set; }

        string Email { get; set; }

        string Website { get; set; }

        string Notes { get; set; }

        /// <summary>
        /// Computed and read-only; it is built from the address fields above.
        /// </summary>
        string AddressFull { get; }

        string CityNameStateAbbr { get; }
    }
}
