using System;

namespace Elravan.API.Data
{
    public interface ICity : IDataObject
    {
        string Name { get; set; }

        /// <summary>
        /// Country GUID will never be null.
        /// The USA Country will be specified if null is supplied to the setter.
        /// </summary>
        Guid CountryGuid { get; set; }

        /// <summary>
        /// State GUID can be null e.g. Capitals of sovereign countries.
        /// </summary>
        Guid? StateGuid { get; set; }

        /// <summary>
        /// The county and postal code are stored per city here, separately from the card's own
        /// postal code.
        /// </summary>
        string AreaCode { get; set; }

        int? Population { get; set; }

        string County { get; set; }

        string PostalCode { get; set; }

        IState State { get; }

        ICountry Country { get; }

        /// <summary>
        /// Computed sort key, which may differ from Name.
        /// </summary>
        string SortName { get; }

        string NewspaperNumbers { get; }

        string AirportNumbers { get; }
    }
}
