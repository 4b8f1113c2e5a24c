/*
 * A firm's star rating in one category, with create and modify stamps.
 */
using System;
using System.ComponentModel;

namespace Elravan.API.Data
{
    public interface IRating : IDataObjectCreateModify, IDataObject
    {
        Guid FirmGuid { get; set; }

        RatingTypes RatingType { get; set; }

        Ratings Rating { get; set; }
    }

    /// <summary>
    /// Payment is 0, so an unassigned RatingType reads as the payment category.
    /// </summary>
    public enum RatingTypes
    {
        [Description("On-Time Payment")]
        Payment = 0,
        [Description("Ease of Communication")]
        Communication = 1,
        [Description("Ease of Doing Business")]
        Service = 2
    }

    /// <summary>
    /// Values equal the star count, e.g. FourStar = 4, so casting to int gives stars directly;
    /// NotSet = 0 is the default.
    /// </summary>
    public enum Ratings
    {
        [Description("")]
        NotSet = 0,
        [Description("1 Star")]
        OneStar = 1,
        [Description("2 Stars")]
        TwoStar = 2,
        [Description("3 Stars")]
        ThreeStar = 3,
        [Description("4 Stars")]
        FourStar = 4,
        [Description("5 Stars")]
        FiveStar = 5
    }
}
