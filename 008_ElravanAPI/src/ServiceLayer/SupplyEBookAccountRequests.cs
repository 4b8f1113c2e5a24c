/*
 * Request and response shapes for the staff e-book supply and account-details calls. The supply
 * flow starts with SupplyEBookRequest for a listing and returns the listing, its volumes and its
 * users. SupplyEBookSaveRequest then records one user and yields a new user id, which
 * SupplyEBookVerifyRequest sends back with a password. AccountDetailsRequest loads a firm's
 * details, and AccountDetailsProvisionRequest sends the edited address and the chosen users back.
 */
using DorvaLix.CMS.API;
using DorvaLix.Core;
using Elravan.API.Generic;
using Elravan.API.Security;
using System;
using System.Collections.Generic;

namespace Elravan.API.ServiceLayer
{
    public class AccountDetailsRequest : RequestBase
    {
        public Guid ListingId { get; set; }

        /// <summary>
        /// Adds ListingId to the query string after Volume so the GET call in OfficeStaffHttpClient
        /// carries it.
        /// </summary>
        protected override void ToQueryStringInternal(ref System.Text.StringBuilder sb)
        {
            base.ToQueryStringInternal(ref sb);
            AppendQueryStringValue(ref sb,nameof(ListingId), ListingId.ToString());
        }
    }

    public class AccountDetailsResponse : ApiResponse
    {
        public virtual Directory Listing { get; set; }
        /// <summary>
        /// The list is created here and has no setter, so code adds entries to it rather than
        /// replacing it.
        /// </summary>
        public virtual List<DirectoryVolume> VolumesInCompany { get; } = new List<DirectoryVolume>();
        public virtual List<GenericUser> UsersInCompany { get; set; } = new List<GenericUser>();
    }

    public class SupplyEBookRequest : RequestBase
    {
        public Guid ListingId { get; set; }
        /// <summary>
        /// Defaults this request to VolH_2020 instead of RequestBase's March_2020 default.
        /// </summary>
        public override ApiVersions Version { get; set; } = ApiVersions.VolH_2020;
    }

    public class SupplyEBookResponse : ApiResponse
    {
        public virtual Directory Listing { get; set; }
        public string Volume { get; set; }
        public int BookQuantity { get; set; }
        /// <summary>
        /// Still initialized to an empty list so reads never see null, even though the attribute
        /// marks it deprecated.
        /// </summary>
        [Obsolete("Please user API version March_2020 or higher as this has been deprecated")]
        public virtual List<UserVolume> Volumes { get; set; } = new List<UserVolume>();
        public virtual List<DirectoryVolume> VolumesInCompany { get; } = new List<DirectoryVolume>();
        public virtual List<GenericUser> UsersInCompany { get; set; } = new List<GenericUser>();

    }

    public class SupplyEBookSaveResponse : ApiResponse
    {
        /// <summary>
        /// Result carries the outcome of the save; NewUserId feeds the verify step.
        /// </summary>
        public SupplyEBookResults Result { get; set; }
        public Guid NewUserId { get; set; }
    }

    public class SupplyEBookSaveRequest : RequestBase
    {
        public Guid ListingId { get; set; }
        public Guid EBookUserId { get; set; }
        public string Email { get; set; }
        public bool IsCompanyAdmin { get; set; }
        /// <summary>
        /// CheckFirmId is sent as a flag alongside the user's details.
        /// </summary>
        public bool CheckFirmId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public int NumberOfBooks { get; set; }
        /// <summary>
        /// The list is created empty and has no setter; callers add the volumes to assign before
        /// posting.
        /// </summary>
        public List<UserVolume> Volumes { get; } = new List<UserVolume>();
    }

    /// <summary>
    /// Provisions the firm of ListingId with the inherited Volume for UsersToInclude.
    /// </summary>
    public class AccountDetailsProvisionRequest : RequestBase
    {
        public Guid ListingId { get; set; }
        public string CompanyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string PostalCode { get; set; }
        public string County { get; set; }
        public string CountryName { get; set; }
        /// <summary>
        /// Starts empty and has no setter; callers add each user to be provisioned.
        /// </summary>
        public List<GenericUser> UsersToInclude { get; } = new List<GenericUser>();
    }

    public class SupplyEBookVerifyRequest : RequestBase
    {
        /// <summary>
        /// Echoes the NewUserId returned by the save step together with the chosen password.
        /// </summary>
        public Guid NewUserId { get; set; }
        public string Password { get; set; }
    }

    public class SupplyEBookVerifyResponse : ApiResponse
    {
    }
}
