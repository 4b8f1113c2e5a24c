/*
 * Buyer and seller market settings share identical values: NotSet (shown as Inherit) is 0,
 * Disabled is 1 and Enabled is 16. Because of [Flags], Disabled | Enabled gives 17, which matches
 * no named member.
 */
using System;
using System.ComponentModel;

namespace Elravan.API.Data.User
{
    [Flags]
    public enum MarketBuyerOptions : int
    {
        [Description("Inherit")]    NotSet      = 0,
        [Description("Disabled")]   Disabled    = 1,
        [Description("Enabled")]    Enabled     = 16
    }

    [Flags]
    public enum MarketSellerOptions : int
    {
        [Description("Inherit")]    NotSet      = 0,
        [Description("Disabled")]   Disabled    = 1,
        [Description("Enabled")]    Enabled     = 16
    }
}
