/*
 * A settable user record that implements IUserBase. It carries the record audit fields, the
 * account status, the profile and address fields, notification settings and market options.
 * LastLoginDate, LastActivityDate and LastLockoutDate are nullable, so a user with none of these
 * events keeps them null.
 */
using System;
using System.Security;

using DorvaLix.Core;
using Elravan.API.Data.User;

namespace Elravan.API.Generic
{
	public class User : IUserBase
	{
		#region IDataObject

		public Guid RowId { get; set; }
		public DateTimeOffset CreateDate { get; set; }
		public Guid CreateUserId { get; set; }
		public DateTimeOffset? ModifyDate { get; set; }
		public Guid? ModifyUserId { get; set; }
		public PlatformCodes ModifyPlatform { get; set; }

		#endregion IDataObject

		public string UserName { get; set; }
		public string Email { get; set; }
		public Guid UserTypeId { get; set; }
		public Guid? FirmGuid { get; set; }
		/// <summary>
		/// Territories is held as a single string.
		/// </summary>
		public string Territories { get; set; }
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
		/// Always throws NotSupportedException, so a password cannot be set through this type.
		/// </summary>
		public void SetPassword(SecureString credentials)
		{
			throw new NotSupportedException();
		}
	}
}
