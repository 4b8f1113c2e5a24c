/*
 * Shared user profile contract and the enums it uses: profile option flags, verification states
 * and start pages. DataAnnotations attributes on the contact fields set display labels, prompts
 * and validation rules. Required with AllowEmptyStrings = false rejects null, empty and
 * whitespace-only text, and StringLength bounds the length. Notification, market and platform
 * settings are carried as enum-typed properties. SetPassword takes a SecureString rather than a
 * plain string.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;

using DorvaLix.Core;

namespace Elravan.API.Data.User
{
    /// <summary>
    /// Each flag value is a power of two, and values combine with bitwise OR, so a new option needs
    /// an unused bit.
    /// </summary>
    [Flags]
    public enum ProfileOptions : int
    {
        None                    = 0,
        CompanyAdmin            = 1,
        AllowIsolatedUsers      = 2,
        AllowPasswordChange     = 4,
        CanUpdateAccount        = 8,
        /// <summary>
        /// Default is 4 | 8 = 12, so CompanyAdmin (1), AllowIsolatedUsers (2) and
        /// EMailNoticesEnabled (16) are off unless added.
        /// </summary>
        Default                 = AllowPasswordChange | CanUpdateAccount,
        EMailNoticesEnabled     = 16,
        SellerProfileModeFull   = 32,
    }

    public enum VerificationTypes : int
    {
        [Description("")]
        NotSet = 0,

        /// <summary>
        /// This is the only member with no Description attribute.
        /// </summary>
        Unverified = 1,

        [Description("Verified by User")]
        VerifiedByUser = 2,

        [Description("Verified by Elravan")]
        VerifiedByElravan = 3,

        [Description("Updated by Agent")]
        UpdatedByAgent = 4,

        [Description("Auto Verified")]
        AutoVerified = 5,
    }

    /// <summary>
    /// Each page except CurrentBook pairs a Description with a CodeName holding an "~/EBook/"
    /// relative path. CurrentBook is 0, so it is the default start page.
    /// </summary>
    public enum UserStartPages : int
    {
        [Description("Most Recent e-RED BOOK Edition")]
        CurrentBook = 0,

        [Description("My e-RED BOOK"), CodeName("~/EBook/")]
        EBookHome = 1,

        [Description("My Tasks"), CodeName("~/EBook/Tasks")]
        Tasks = 2,

        [Description("My Listings"), CodeName("~/EBook/My")]
        MyListings = 3,

        [Description("My Favorites"), CodeName("~/EBook/Favorites")]
        MyFavorites = 4,
    }

    public interface IUserBase : IDataObjectCreateModify, IDataObject
    {
        String UserName { get; set; }

        String Email { get; set; }

        Guid UserTypeId { get; set; }

        Guid? FirmGuid { get; set; }

        String Territories { get; set; }

        ProfileOptions Options { get; set; }

        String Comments { get; set; }

        VerificationTypes VerificationType { get; set; }

        Boolean IsApproved { get; set; }

        Boolean IsLockedOut { get; set; }

        /// <summary>
        /// Empty or blank text fails Required; a value over 100 characters fails StringLength with
        /// the message shown.
        /// </summary>
        [Display(Name = "First Name", Prompt = "(enter your first name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your first name")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "First Name cannot exceed 100 characters")]
        String FirstName { get; set; }

        [Display(Name = "Last Name", Prompt = "(enter your last name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your last name")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "Last Name cannot exceed 100 characters")]
        String LastName { get; set; }

        /// <summary>
        /// Title is not required, so an empty title passes; only the 50-character limit is checked.
        /// </summary>
        [Display(Name = "Job Title", Prompt = "(enter your job title)")]
        [StringLength(50, ErrorMessage = "Job title cannot exceed 50 characters")]
        String Title { get; set; }

        /// <summary>
        /// BusinessEmail needs 3 to 256 characters and must pass EmailAddress; the Email property
        /// above carries none of these rules.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "Email address is required.")]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        [StringLength(256, MinimumLength = 3, ErrorMessage = "Please enter a valid email address")]
        [Display(Name = "Email Address", Prompt = "enter your email address")]
        String BusinessEmail { get; set; }

        /// <summary>
        /// DataType.PhoneNumber marks the kind of value for display and does not itself reject
        /// input; the checks here are Required and at most 30 characters.
        /// </summary>
        [Display(Name = "Phone Number", Prompt = "(enter your phone number)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your phone number")]
        [StringLength(30, ErrorMessage = "Phone cannot exceed 30 characters")]
        [DataType(DataType.PhoneNumber, ErrorMessage = "Enter your phone number")]
        String WorkPhone { get; set; }

        [Display(Name = "Company Name", Prompt = "(enter your firm's name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's name")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "Company name cannot exceed 100 characters")]
        String CompanyName { get; set; }

        [Display(Name = "Street Address", Prompt = "(enter your firm's street address)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your company street address")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "Street address cannot exceed 100 characters")]
        String Address1 { get; set; }

        /// <summary>
        /// Address2 has no attributes, so it is optional and has no length bound here.
        /// </summary>
        String Address2 { get; set; }

        [Display(Name = "City", Prompt = "(enter your firm's city)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's city")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "City may not exceed 100 characters")]
        String CityName { get; set; }

        /// <summary>
        /// State is free text of 1 to 50 characters.
        /// </summary>
        [Display(Name = "State", Prompt = "(enter your firm's state / province)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's state / province")]
        [StringLength(50, MinimumLength = 1, ErrorMessage = "State / Province may not exceed 50 characters")]
        String State { get; set; }

        /// <summary>
        /// PostalCode needs 1 to 25 characters; DataType.PostalCode adds no check of its own.
        /// </summary>
        [Display(Name = "Postal Code", Prompt = "(enter your firm's postal code)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's postal code")]
        [StringLength(25, MinimumLength = 1, ErrorMessage = "Postal Code may not exceed 25 characters")]
        [DataType(DataType.PostalCode)]
        String PostalCode { get; set; }

        Guid? CountryGuid { get; set; }

        UserStartPages StartPage { get; set; }

        NotificationIntervals NotificationInterval { get; set; }

        NotificationAdvanceNotice NotificationAdvanceNotice { get; set; }

        NotificationReminderCounts NotificationReminderCount { get; set; }

        /// <summary>
        /// All three timestamps are nullable DateTimeOffset values, so each one may be absent.
        /// </summary>
        DateTimeOffset? LastLoginDate { get; set; }

        DateTimeOffset? LastActivityDate { get; set; }

        DateTimeOffset? LastLockoutDate { get; set; }

        PlatformCodes ModifyPlatform { get; set; }

        MarketBuyerOptions MarketBuyerOption { get; set; }

        MarketSellerOptions MarketSellerOption { get; set; }

        /// <summary>
        /// The password is write-only in this contract: no property returns it.
        /// </summary>
        void SetPassword(SecureString credentials);
    }
}
