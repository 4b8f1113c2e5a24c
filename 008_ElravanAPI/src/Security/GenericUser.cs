/*
 * Provides a concrete, property-only user type that implements IUserWithVolumes<UserVolume>, plus
 * an extension that builds one from any IUserBase. ToGeneric copies the identity, audit, contact,
 * notification and market fields across one by one into a new instance. It does not set
 * ModifyPlatform, Volumes or TerritoryList. After conversion those hold their defaults: the enum's
 * default value, null, and the empty collection made by the constructor. The type cannot take a
 * password.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.Data.User;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;

namespace Elravan.API.Security
{
    public class GenericUser : IUserWithVolumes<UserVolume>
    {
        public GenericUser()
        {
            // TerritoryList has no setter, so this is the only place the collection is created;
            // callers add to it rather than replace it.
            TerritoryList = new Collection<ITerritory>();
        }

        public Guid RowId { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public Guid CreateUserId { get; set; }
        public DateTimeOffset? ModifyDate { get; set; }
        public Guid? ModifyUserId { get; set; }
        /// <summary>
        /// ToGeneric does not copy this value, so a converted user carries the enum's default here.
        /// </summary>
        public PlatformCodes ModifyPlatform { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public Guid UserTypeId { get; set; }
        public Guid? FirmGuid { get; set; }
        /// <summary>
        /// Territories is copied as a string by ToGeneric; nothing here fills TerritoryList from
        /// it.
        /// </summary>
        public string Territories { get; set; }
        public Collection<ITerritory> TerritoryList { get; }
        public ProfileOptions Options { get; set; }
        public string Comments { get; set; }
        public VerificationTypes VerificationType { get; set; }
        public bool IsApproved { get; set; }
        public bool IsLockedOut { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BusinessEmail { get; set; }
        public string CompanyName { get; set; }
        public string Title { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string CityName { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public Guid? CountryGuid { get; set; }
        public string WorkPhone { get; set; }
        public UserStartPages StartPage { get; set; }
        public NotificationIntervals NotificationInterval { get; set; }
        public NotificationAdvanceNotice NotificationAdvanceNotice { get; set; }
        public NotificationReminderCounts NotificationReminderCount { get; set; }
        public DateTimeOffset? LastLoginDate { get; set; }
        public DateTimeOffset? LastActivityDate { get; set; }
        public DateTimeOffset? LastLockoutDate { get; set; }
        public MarketBuyerOptions MarketBuyerOption { get; set; }
        public MarketSellerOptions MarketSellerOption { get; set; }
        /// <summary>
        /// Always throws NotSupportedException, so code that sets credentials through the interface
        /// fails at run time for this type.
        /// </summary>
        public void SetPassword(SecureString credentials)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Has no initializer and is not set by ToGeneric, so it stays null until a caller assigns
        /// a list.
        /// </summary>
        public IList<UserVolume> Volumes { get; set; }
    }

    public static class GenericUserExtensions
    {
        /// <summary>
        /// Copies each mapped property straight from the source, with no checks or transforms.
        /// Because the fields are read immediately, a null user throws NullReferenceException.
        /// </summary>
        public static GenericUser ToGeneric(this IUserBase user)
        {
            return new GenericUser()
            {
                RowId = user.RowId,
                CreateDate = user.CreateDate,
                CreateUserId = user.CreateUserId,
                ModifyDate = user.ModifyDate,
                ModifyUserId = user.ModifyUserId,
                UserName = user.UserName,
                Email = user.Email,
                UserTypeId = user.UserTypeId,
                FirmGuid = user.FirmGuid,
                Territories = user.Territories,
                Options = user.Options,
                Comments = user.Comments,
                VerificationType = user.VerificationType,
                IsApproved = user.IsApproved,
                IsLockedOut = user.IsLockedOut,
                FirstName = user.FirstName,
                LastName = user.LastName,
                BusinessEmail = user.BusinessEmail,
                CompanyName = user.CompanyName,
                Title = user.Title,
                Address1 = user.Address1,
                Address2 = user.Address2,
                CityName = user.CityName,
                State = user.State,
                PostalCode = user.PostalCode,
                CountryGuid = user.CountryGuid,
                WorkPhone = user.WorkPhone,
                StartPage = user.StartPage,
                NotificationInterval = user.NotificationInterval,
                NotificationAdvanceNotice = user.NotificationAdvanceNotice,
                NotificationReminderCount = user.NotificationReminderCount,
                LastLoginDate = user.LastLoginDate,
                LastActivityDate = user.LastActivityDate,
                LastLockoutDate = user.LastLockoutDate,
                MarketBuyerOption = user.MarketBuyerOption,
                MarketSellerOption= user.MarketSellerOption
            };
        }
    }
}
