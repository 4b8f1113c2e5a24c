/*
 * Bit flags for directory options; they combine, and 4 and 8 are unassigned.
 */
using System;

namespace Elravan.API.Data
{
    [Flags]
    public enum DirectoryOptions
    {
        None = 0,
        Bold = 1,
        Black = 2,
        Transparent = 16,
        Filler = 32,
        Suppressed = 64,
        ClosedAd = 128
    }
}
