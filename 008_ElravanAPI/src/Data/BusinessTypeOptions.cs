/*
 * Bit flags for business type options; values combine, None means none set.
 */
using System;

namespace Elravan.API.Data
{
    [Flags]
    public enum BusinessTypeOptions
    {
        None = 0,
        BuyersGuide = 1,
        IsDefault = 2,
        SeeAlso = 4,
        OrderStateCity = 8
    }
}
