/*
 * Bit flags for country options; they combine, and the value 8 is unassigned.
 */
using System;

namespace Elravan.API.Data
{
    [Flags]
    public enum CountryOptions
    {
        None = 0,
        OneColumnHeader = 1,
        TwoColumnHeader = 2,
        ThreeColumnHeader = 4,
        IsDefault = 16,
        CanHaveStates = 32,
        AllowsCallsFromUs = 64,
        UsInternational = 128
    }
}
