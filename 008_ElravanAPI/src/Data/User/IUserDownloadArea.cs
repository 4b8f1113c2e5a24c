/*
 * Download areas a user can hold, each with optional start and end dates. UserDownloadAreas
 * numbers 51 per-state entries from 1 to 51 and four other areas at 100, 200, 300 and 400. Every
 * value is explicit, so stored numbers keep their meaning. IUserDownloadArea pairs one area with a
 * user id, a date range and a display name.
 */
using System;
using System.ComponentModel;

using DorvaLix.Core;

namespace Elravan.API.Data.User
{
    /// <summary>
    /// State members run in alphabetical order of their two-letter codes, from AK = 1 to WY = 51,
    /// with DC counted as 8 between CT and DE. Inserting a state into that run would shift later
    /// numbers and change what stored values mean, so a new area needs a new value.
    /// </summary>
    public enum UserDownloadAreas : int
    {
        /// <summary>
        /// NotSet is the only member without a Description, and it is the default value 0.
        /// </summary>
        NotSet                      = 0,

        [Description("Alaska")]
        State_AK                    = 1,

        [Description("Alabama")]
        State_AL                    = 2,

        [Description("Arkansas")]
        State_AR                    = 3,

        [Description("Arizona")]
        State_AZ                    = 4,

        [Description("California")]
        State_CA                    = 5,

        [Description("Colorado")]
        State_CO                    = 6,

        [Description("Connecticut")]
        State_CT                    = 7,

        /// <summary>
        /// Washington DC is listed as a state entry under the code DC.
        /// </summary>
        [Description("Washington DC")]
        State_DC                    = 8,

        [Description("Delaware")]
        State_DE                    = 9,

        [Description("Florida")]
        State_FL                    = 10,

        [Description("Georgia")]
        State_GA                    = 11,

        [Description("Hawaii")]
        State_HI                    = 12,

        [Description("Iowa")]
        State_IA                    = 13,

        [Description("Idaho")]
        State_ID                    = 14,

        [Description("Illinois")]
        State_IL                    = 15,

        [Description("Indiana")]
        State_IN                    = 16,

        [Description("Kansas")]
        State_KS                    = 17,

        [Description("Kentucky")]
        State_KY                    = 18,

        [Description("Louisiana")]
        State_LA                    = 19,

        [Description("Massachusetts")]
        State_MA                    = 20,

        [Description("Maryland")]
        State_MD                    = 21,

        [Description("Maine")]
        State_ME                    = 22,

        [Description("Michigan")]
        State_MI                    = 23,

        [Description("Minnesota")]
        State_MN                    = 24,

        [Description("Missouri")]
        State_MO                    = 25,

        [Description("Mississippi")]
        State_MS                    = 26,

        [Description("Montana")]
        State_MT                    = 27,

        [Description("North Carolina")]
        State_NC                    = 28,

        [Description("North Dakota")]
        State_ND                    = 29,

        [Description("Nebraska")]
        State_NE                    = 30,

        [Description("New Hampshire")]
        State_NH                    = 31,

        [Description("New Jersey")]
        State_NJ                    = 32,

        [Description("New Mexico")]
        State_NM                    = 33,

        [Description("Nevada")]
        State_NV                    = 34,

        [Description("New York")]
        State_NY                    = 35,

        [Description("Ohio")]
        State_OH                    = 36,

        [Description("Oklahoma")]
        State_OK                    = 37,

        [Description("Oregon")]
        State_OR                    = 38,

        [Description("Pennsylvania")]
        State_PA                    = 39,

        [Description("Rhode Island")]
        State_RI                    = 40,

        [Description("South Carolina")]
        State_SC                    = 41,

        [Description("South Dakota")]
        State_SD                    = 42,

        [Description("Tennessee")]
        State_TN                    = 43,

        [Description("Texas")]
        State_TX                    = 44,

        [Description("Utah")]
        State_UT                    = 45,

        [Description("Virginia")]
        State_VA                    = 46,

        [Description("Vermont")]
        State_VT                    = 47,

        /// <summary>
        /// Washington (48) and Washington DC (8) are separate members.
        /// </summary>
        [Description("Washington")]
        State_WA                    = 48,

        [Description("Wisconsin")]
        State_WI                    = 49,

        [Description("West Virginia")]
        State_WV                    = 50,

        [Description("Wyoming")]
        State_WY                    = 51,

        /// <summary>
        /// Non-state areas sit on the hundreds, which leaves 52 to 99 and the gaps between the
        /// hundreds free.
        /// </summary>
        [Description("Core Data")]
        Core                        = 100,

        [Description("International Listings")]
        International               = 200,

        [Description("Buyers Guide")]
        BuyersGuide                 = 300,

        /// <summary>
        /// This member is named Other but described as Helper Information.
        /// </summary>
        [Description("Helper Information")]
        Other                       = 400
    }

    public interface IUserDownloadArea
    {
        /// <summary>
        /// UserId is get-only here, so the owning user cannot be changed through this interface.
        /// </summary>
        Guid UserId { get; }

        UserDownloadAreas DownloadArea { get; set; }

        /// <summary>
        /// Both dates are nullable, so either end of the range can be open; the interface itself
        /// enforces no order between them.
        /// </summary>
        DateTimeOffset? StartDate { get; set; }

        DateTimeOffset? EndDate { get; set; }

        /// <summary>
        /// DisplayName is get-only; how it is formed is left to implementations.
        /// </summary>
        String DisplayName { get; }
    }
}
