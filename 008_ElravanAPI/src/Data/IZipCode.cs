using System;
using System.ComponentModel;

namespace Elravan.API.Data
{
    /// <summary>
    /// A postal code with its center point, used for radius searches.
    /// </summary>
    public interface IZipCode : IDataObject
    {
        /// <summary>
        /// Kept as a string so leading zeros and letters are preserved.
        /// </summary>
        String PostalCode { get; set; }

        /// <summary>
        /// Latitude of the center point, in degrees.
        /// </summary>
        Double Latitude { get; set; }

        /// <summary>
        /// Longitude of the center point, in degrees.
        /// </summary>
        Double Longitude { get; set; }
    }

    /// <summary>
    /// Description of the supported postal / zip code radiuses supported
    /// </summary>
    public enum PostalCodeRadiuses
    {
        /// <summary>
        /// none
        /// </summary>
        [Description("")]
        NotSet = 0,
        /// <summary>
        /// 5 miles
        /// </summary>
        [Description("5 miles")]
        Five = 5,
        /// <summary>
        /// 10 miles
        /// </summary>
        [Description("10 miles")]
        Ten = 10,
        /// <summary>
        /// 15 miles
        /// </summary>
        [Description("15 miles")]
        Fifteen = 15,
        /// <summary>
        /// 20 miles
        /// </summary>
        [Description("20 miles")]
        Twenty = 20,
        /// <summary>
        /// 25 miles
        /// </summary>
        [Description("25 miles")]
        TwentyFive = 25,
        /// <summary>
        /// 30 miles
        /// </summary>
        [Description("30 miles")]
        Thirty = 30,
        /// <summary>
        /// 50 miles
        /// </summary>
        [Description("50 miles")]
        Fifty = 50
    }

    /// <summary>
    /// Description for the possible TOC entry types
    /// </summary>
    public enum TocEntryTypes
    {
        /// <summary>
        /// none
        /// </summary>
        [Description("")]
        NotSet = 0,
        /// <summary>
        /// A country
        /// </summary>
        Country,
        /// <summary>
        /// A state
        /// </summary>
        State,
        /// <summary>
        /// A group
        /// </summary>
        Group,
        /// <summary>
        /// A hand-set page
        /// </summary>
        [Description("Hand-Set")]
        HandSet,
        /// <summary>
        /// A "Front of Book" page
        /// </summary>
        [Description("Front of Book")]
        FrontOfBook,
        /// <summary>
        /// A redirected entry
        /// </summary>
        Redirect,
        /// <summary>
        /// The cover page; its contents are a stored image
        /// </summary>
        Cover,
        /// <summary>
        /// A law page; its contents are a stored document
        /// </summary>
        Law
    }
}
