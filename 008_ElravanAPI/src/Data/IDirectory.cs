using Elravan.API.Data.User;
using System;
using System.Threading.Tasks;

namespace Elravan.API.Data
{
    /// <summary>
    /// Base filler ad object (VERSION DIRECTORY / PORTABLE)
    /// </summary>
    public interface IFillerAd
    {
        /// <summary>
        /// Gets the width of the ad
        /// </summary>
        AdWidths Width { get; }

        /// <summary>
        /// Gets the name of the consulyte / filler ad
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Gets the height of the image ad
        /// </summary>
        float Height { get; }

        /// <summary>
        /// Gets the image of the filler ad in byte form
        /// </summary>
        Byte[] Image { get; }

        /// <summary>
        /// Gets or sets a marker to assign the last volume to be used
        /// </summary>
        Object LastPage { get; set; }
    }

    /// <summary>
    /// Base listing object
    /// </summary>
    public interface IDirectory : ICard, IDataObject
    {
        /// <summary>
        /// Gets the name of the business type (if present)
        /// </summary>
        String BusinessTypeName { get; set; }

        /// <summary>
        /// Gets the guid of the listings business type (if present)
        /// </summary>
        Guid? BusinessTypeGuid { get; set; }

        /// <summary>
        /// Gets the height of the image ad
        /// </summary>
        float AdHeight { get; set; }

        /// <summary>
        /// Gets the width of the ad
        /// </summary>
        AdWidths AdWidth { get; set; }

        /// <summary>
        /// Gets the name of the listings image file
        /// </summary>
        String AdFilename { get; }

        /// <summary>
        /// Gets the ad email(s) for the listing
        /// </summary>
        String AdEmails { get; }

        /// <summary>
        /// Gets the ad website(s) for the listing
        /// </summary>
        String AdWebsites { get; }

        /// <summary>
        /// Gets or sets the special requirements of the listing
        /// </summary>
        String SpecialRequirements { get; set; }

        /// <summary>
        /// (Computed) Gets the name of the consulate represented in the country
        /// </summary>
        String ConsulateCountry { get; }

        /// <summary>
        /// (Computed) Gets the guid of the city this listing will serve instead of the location listed
        /// </summary>
        Guid? ServingCityGuid { get; }

        /// <summary>
        /// (Computed) Gets the name of the city this listing will serve instead of the location listed
        /// </summary>
        String ServingCityName { get; }

        /// <summary>
        /// Gets (or sets) the county the listing is located in
        /// </summary>
        String County { get; set; }

        /// <summary>
        /// A read-only name made from the state abbreviation and the city name.
        /// </summary>
        String StateAbbrCityName { get; }

        /// <summary>
        /// A read-only name made from the company name and the address.
        /// </summary>
        String CompanyNameAddress { get; }

        /// <summary>
        /// A read-only mailing address for the listing.
        /// </summary>
        String MailingAddress { get; }

        /// <summary>
        /// The key used when ordering listings.
        /// </summary>
        String SortName { get; }

        /// <summary>
        /// The name of the book the listing belongs to.
        /// </summary>
        String BookName { get; }

        /// <summary>
        /// The coordinates in degrees. Latitude and Longitude together place the listing for
        /// distance searches.
        /// </summary>
        Double Latitude { get; set; }

        Double Longitude { get; set; }

        /// <summary>
        /// Option settings for the listing.
        /// </summary>
        DirectoryOptions Options { get; set; }

        /// <summary>
        /// The airport or newspaper number given to this listing. It is null when no number is
        /// assigned.
        /// </summary>
        INumberedObject Numbering { get; set; }

        /// <summary>
        /// The market seller choice for the listing.
        /// </summary>
        MarketSellerOptions MarketSellerOption { get; set; }

        /// <summary>
        /// The market buyer choice for the listing.
        /// </summary>
        MarketBuyerOptions MarketBuyerOption { get; set; }

        /// <summary>
        /// Prepares the listing for book output. The cache is passed in so lookups can be reused
        /// across many listings.
        /// </summary>
        Task InitializeForBookAsync(Cache cache);

    }

    /// <summary>
    /// The volume and quantity ordered for one listing, with audit fields.
    /// </summary>
    public interface IDirectoryVolume : IVolumeAndQuantity, IVolume, IDataObjectCreateModify, IDataObject
    {
        /// <summary>
        /// The listing this volume info applies to
        /// </summary>
        Guid ListingId { get; }
    }
}
