using System;

namespace Elravan.API.Data
{
    /// <summary>
    /// Airport record. The state is optional, while the country is always set.
    /// </summary>
    public interface IAirport : IDataObject
    {
        string AirportName { get; set; }

        string CallLetters { get; set; }

        Guid CountryGuid { get; set; }

        /// <summary>
        /// State GUID CAN be null, like Paris, France
        /// </summary>
        Guid? StateGuid { get; set; }
    }
}
