/*
 * Read-only settings giving the GUIDs of a default country, two groups and a business type.
 */
using System;

namespace Elravan.API.Data
{
    public interface IConfig : IDataObject
    {
        Guid DefaultCountryGuid { get; }

        Guid MasterListGroupGuid { get; }

        Guid BuyersGuideGroupGuid { get; }

        Guid FuneralHomeBusinessTypeGuid { get; }
    }
}
