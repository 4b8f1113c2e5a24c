/*
 * User type definition: a description and tag, option flags, per-type limits on notes and
 * searches, and market buyer and seller settings. UserTypeOptions is a [Flags] set whose values
 * combine by bitwise OR.
 */
using System;
using DorvaLix.Core;

namespace Elravan.API.Data.User
{
    /// <summary>
    /// Each flag is a distinct power of two, and no member uses 128, so a new flag must take an
    /// unused bit.
    /// </summary>
    [Flags]
    public enum UserTypeOptions : int
    {
        None                            = 0,
        AccessToOnlineDirectory         = 1,
        ZipCodeRadialSearch             = 2,
        SearchByName                    = 4,
        AdvancedSearch                  = 8,
        SearchByState                   = 16,
        CountySearch                    = 32,
        AreaCodeSearch                  = 64,
        AccessToEBook                   = 256,
        CanSuggestLineListingChanges    = 512,
        IndustryObitSection             = 1024,
        CreateLabelsForTerritory        = 2048,
        MappingAbilities                = 4096,
        VerifiedByEMail                 = 8192,
        AttachedToFuneralCompanyInBook  = 16384,
        AttachedToAnAdvertiser          = 32768,
        IsPublic                        = 65536,
        AccessReports                   = 131072,
        IsAdmin                         = 262144,
        IsAgent                         = 524288,
        CanAccessBetaCode               = 1048576,
        CanSendAdCopy                   = 2097152,
        /// <summary>
        /// Default is 256 | 8192 | 65536 = 73984: e-book access, e-mail verification and public.
        /// </summary>
        Default                         = AccessToEBook | VerifiedByEMail | IsPublic,
    }

    public interface IUserType : IDataObjectCreateModify, IDataObject
    {
        String Description { get; set; }

        String Tag { get; set; }

        UserTypeOptions Options { get; set; }

        Int32 NotesPerListingCount { get; set; }

        /// <summary>
        /// Both limits are plain Int32 values with no range attributes, so zero or negative values
        /// are not rejected here.
        /// </summary>
        Int32 SearchesPerTimeSpan { get; set; }

        Int32 SearchLimitTimeSpanInHours { get; set; }

        MarketBuyerOptions MarketBuyerOption { get; set; }

        MarketSellerOptions MarketSellerOption { get; set; }
    }
}
