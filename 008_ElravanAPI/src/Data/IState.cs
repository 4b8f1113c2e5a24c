/*
 * A state within a country, linked by CountryGuid, with name, abbreviation and StateAssn.
 */
using System;

namespace Elravan.API.Data
{
    public interface IState : IDataObject
    {
        Guid CountryGuid { get; set; }

        String StateName { get; set; }

        String StateAbbr { get; set; }

        String StateAssn { get; set; }
    }
}
