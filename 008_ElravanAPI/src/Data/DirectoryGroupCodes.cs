using System.ComponentModel;

using DorvaLix.Core;

namespace Elravan.API.Data
{
    /// <summary>
    /// Defines the well-known DirectoryGroup 2-character codes for Elravan.
    /// </summary>
    public enum DirectoryGroupCodes
    {
        [Description("")]
        NotSet = 0,

        /// <summary>
        /// MasterList and MasterListInternational both use the code "ML". A lookup by code alone
        /// cannot tell them apart, and only their signs differ (1 and -1).
        /// </summary>
        [CodeName("ML")]
        [Description("USA Funeral Homes")]
        MasterList = 1,

        [CodeName("ML")]
        [Description("International Funeral Homes")]
        MasterListInternational = -1,

        [CodeName("IN")]
        [Description("Insurance Commissions")]
        InsuranceCommissions = 3,

        [CodeName("NP")]
        [Description("Newspapers")]
        Newspapers = 7,

        /// <summary>
        /// Airports, Consulates and Crematories carry no Description, so any display that relies on
        /// a description gets nothing for them.
        /// </summary>
        [CodeName("AP")]
        Airports = 8,

        [CodeName("SA")]
        [Description("State Associations")]
        StateAssociations = 10,

        /// <summary>
        /// The numeric values are not in declaration order, and 4, 9 and 14 are unused, so never
        /// rely on ordinal position.
        /// </summary>
        [CodeName("VA")]
        [Description("Department of Veterans Affairs")]
        VeteransAffairs = 6,

        [CodeName("CO")]
        Consulates = 5,

        [CodeName("BG")]
        [Description("Buyers Guide")]
        BuyersGuide = 11,

        [CodeName("CM")]
        [Description("National & State Veterans Cemeteries")]
        Cemeteries = 2,

        [CodeName("CH")]
        [Description("Charitable Organizations")]
        CharitableOrganizations = 12,

        [CodeName("CR")]
        Crematories = 13,

        [CodeName("LT")]
        [Description("Livery Transport Service")]
        LiveryTransport = 15,

        [CodeName("DC")]
        [Description("Death Certificates")]
        DeathCertificates = 16,

        [CodeName("ME")]
        [Description("Medical Examiners")]
        MedicalExaminers = 17,

        [CodeName("MC")]
        [Description("Mortuary Colleges")]
        MortuaryColleges = 18,

        [CodeName("PA")]
        [Description("Professional Affiliations")]
        ProfessionalAffiliations = 19,

        [CodeName("SR")]
        [Description("International Shipping Reg.")]
        InternationalShipping = 20,

        // The groups below carry no two-character code; their names are what the layout and the
        // search options of Elravan.Document switch on.
        [Description("Businesses")]
        Business = 21,

        [Description("All Groups")]
        All = 22,

        [Description("Discount Cards")]
        Discounts = 23,

        [Description("Lifetime Members")]
        Lifetime_Member = 24,

        [Description("Counties")]
        Counties = 25,

        [Description("States")]
        States = 26,

        FutureCountyCode = 27,

        FutureCountyCode2 = 28,

        [Description("International Cities")]
        IntlCountryCities = 29,

        [Description("State Cities")]
        StateCities = 30,

        [Description("USA Cities")]
        UsaCities = 31,

        [Description("Additional Listings")]
        AdditionalListings = 32,

        [Description("Item Listings")]
        ItemListing = 33,

        [Description("Airline Codes")]
        AirlineCode = 34,

        [Description("Advertisers")]
        Advertiser = 35,

        [Description("Funeral Service Societies")]
        FuneralServiceSocieties = 36,

        // Codes the data layer (Elravan.Couchbase) names: Invalid is the stand-in entry of the
        // searchable groups, Dynamic a group added whole, and the web groups are never searched.
        Invalid = -2,

        Dynamic = 37,

        [Description("US Chambers of Commerce")]
        USChambers = 38,

        WebhostCa = 39,

        WebhostPa = 40,

        [Description("Web Site Designers")]
        WebSiteDesigner = 41,

        // Groups the app (Elravan.Mobile) names: the search form, the result titles and the
        // listing texts switch on them.
        Country = 42,
        [Description("Locations")]
        Locations = 43,
        [Description("Government")]
        Government = 44,
        [Description("User Defined")]
        UserDefined = 45,
        [Description("Community Leaders")]
        CommunityLeaders = 46,
        Events = 47,
        LDS = 48,
        Lifestyle = 49,
        Media = 50,
        Military = 51,
        Other = 52,
        Schools = 53,
        Youth = 54
    }
}
