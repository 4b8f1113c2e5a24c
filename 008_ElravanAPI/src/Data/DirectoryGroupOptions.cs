/*
 * Bit flags for directory group options; they combine, and values jump from 256 straight to 4096,
 * leaving 512 to 2048 unassigned.
 */
using System;

namespace Elravan.API.Data
{
    [Flags]
    public enum DirectoryGroupOptions
    {
        None = 0,
        IsMasterList = 1,
        NumberCities = 2,
        CompactCities = 4,
        BusinessTypeAsCity = 8,
        PageHeaderShowsCities = 16,
        AllowBlankLines = 32,
        UseFillers = 64,
        UseStateHeaders = 128,
        AllowsTextEntries = 256,
        MarketSellerAllowed = 4096,
        MarketBuyerAllowed = 8192
    }
}
