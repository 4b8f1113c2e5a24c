/*
 * Formats user names, addresses and a verification code, reads and writes permission bits in
 * Options, manages volume lists, and resolves market options through a fallback chain. Each getter
 * masks Options with one ProfileOptions flag, and each setter ORs that flag in or ANDs it out,
 * leaving the other bits unchanged. Several names share a flag: CanEditSubAccounts and
 * IsCompanyAdmin both use CompanyAdmin, and CanChangePassword reads AllowPasswordChange.
 */
using DorvaLix.Core;
using Elravan.API.Search.Result;
using System;
using System.Linq;
using System.Text;

namespace Elravan.API.Data.User
{
    public static class UserExtensions
    {
		/// <summary>
		/// First Last
		/// </summary>
		public static string FullName(this IUserBase user)
		{
            StringBuilder name = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(user?.FirstName))
                name.Append(user.FirstName);

            // A whitespace-only first name is skipped, and the last name is joined with a space,
            // so "Ann" and "Lee" give "Ann Lee".
            name.AppendToken(user?.LastName, ' ');
			return name.ToString();
		}
		/// <summary>
		/// Last, First
		/// </summary>
		public static string FullNameLF(this IUserBase user)
		{
			StringBuilder name = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(user?.LastName))
				name.Append(user.LastName);
			// The last name comes first and is joined with ", ", so "Lee" and "Ann" give "Lee,
			// Ann".
			name.AppendToken(user?.FirstName, ", ");
			return name.ToString();
		}
        /// <summary>
        /// First Last
        /// </summary>
        public static string FullName(this UserResult result)
        {
            StringBuilder name = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(result?.FirstName))
                name.Append(result.FirstName);
            name.AppendToken(result?.LastName, ' ');
            return name.ToString();
        }



        public static string FullAddress(this IUserBase user)
        {
            // Produces up to three lines, each on its own line: Address1, Address2, and a locality
            // line "City, State  Postal" with two spaces before the postal code. A null user
            // throws.
            StringBuilder lines = new StringBuilder();

            StringBuilder locality = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(user.CityName)) locality.Append(user.CityName);
            locality.AppendToken(user.State, ", ");
            locality.AppendToken(user.PostalCode, "  ");

            if (!string.IsNullOrWhiteSpace(user.Address1)) lines.Append(user.Address1);
            lines.AppendToken(user.Address2, Environment.NewLine);
            lines.AppendToken(locality.ToString(), Environment.NewLine);
            
            return lines.ToString();
        }

        public static String VerificationCode(this IUserBase user)
        {
            // Built from the creation time in ticks and the short form of RowId, so it is the same
            // on every call for the same user.
            ShortGuid sg = new ShortGuid(user.RowId);
            return $"{user.CreateDate.Ticks}_{sg}";
        }

        public static bool CanUpdateAccount(this IUserBase user)
        {
            return (user.Options & ProfileOptions.CanUpdateAccount) == ProfileOptions.CanUpdateAccount;
        }
        public static void CanUpdateAccount(this IUserBase user, bool value)
        {
            // Sets or clears only this bit; all other options keep their values.
            if (value)
                user.Options |= ProfileOptions.CanUpdateAccount;
            else
                user.Options &= ~ProfileOptions.CanUpdateAccount;
        }

        public static bool CanEditSubAccounts(this IUserBase user)
        {
            return (user.Options & ProfileOptions.CompanyAdmin) == ProfileOptions.CompanyAdmin;
        }

        /// <summary>
        /// Writes CompanyAdmin, the same bit that IsCompanyAdmin writes.
        /// </summary>
        public static void CanEditSubAccounts(this IUserBase user, bool value)
        {
            if (value)
                user.Options |= ProfileOptions.CompanyAdmin;
            else
                user.Options &= ~ProfileOptions.CompanyAdmin;
        }

        /// <summary>
        /// Reads the same bit as AllowPasswordChange().
        /// </summary>
        public static bool CanChangePassword(this IUserBase user)
        {
            return (user.Options & ProfileOptions.AllowPasswordChange) == ProfileOptions.AllowPasswordChange;
        }

        #region Mutually Exclusive

        /// <summary>
        /// The setters in this region each touch only their own flag, and none of them clears
        /// another.
        /// </summary>
        public static bool IsCompanyAdmin(this IUserBase user)
        {
            return (user.Options & ProfileOptions.CompanyAdmin) == ProfileOptions.CompanyAdmin;
        }
        public static void IsCompanyAdmin(this IUserBase user, bool value)
        {
            if (value)
                user.Options |= ProfileOptions.CompanyAdmin;
            else
                user.Options &= ~ProfileOptions.CompanyAdmin;
        }

        public static bool AllowIsolatedUsers(this IUserBase user)
        {
            return (user.Options & ProfileOptions.AllowIsolatedUsers) == ProfileOptions.AllowIsolatedUsers;
        }
        public static void AllowIsolatedUsers(this IUserBase user, bool value)
        {
            if (value)
                user.Options |= ProfileOptions.AllowIsolatedUsers;
            else
                user.Options &= ~ProfileOptions.AllowIsolatedUsers;
        }

        public static bool AllowPasswordChange(this IUserBase user)
        {
            return (user.Options & ProfileOptions.AllowPasswordChange) == ProfileOptions.AllowPasswordChange;
        }
        public static void AllowPasswordChange(this IUserBase user, bool value)
        {
            if (value)
                user.Options |= ProfileOptions.AllowPasswordChange;
            else
                user.Options &= ~ProfileOptions.AllowPasswordChange;
        }

        /// <summary>
        /// Applies the same CompanyAdmin test to a search result's Options.
        /// </summary>
        public static bool IsCompanyAdmin(this UserResult result)
        {
            return (result.Options & ProfileOptions.CompanyAdmin) == ProfileOptions.CompanyAdmin;
        }
        public static void IsCompanyAdmin(this UserResult result, bool value)
        {
            if (value)
                result.Options |= ProfileOptions.CompanyAdmin;
            else
                result.Options &= ~ProfileOptions.CompanyAdmin;
        }

        #endregion Mutually Exclusive

        /// <summary>
        /// A null or empty volume list gives default(V), which is null for reference types.
        /// Otherwise the result is the entry with the greatest Volume under that type's default
        /// ordering.
        /// </summary>
        public static V HighestVolume<V>(this IUserWithVolumes<V> user) where V : IUserVolume
        {
            if (user?.Volumes == null)
                return default(V);
            if (user.Volumes?.Count == 0)
                return default(V);

            return user.Volumes.OrderByDescending(v => v.Volume).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first volume whose leading character equals volume, compared with case, or
        /// default(V) when none does. The result is the matching volume itself, not a bool.
        /// </summary>
        public static V HasVolume<V>(this IUserWithVolumes<V> user, char volume) where V : IUserVolume
        {
            if (user?.Volumes == null)
                return default(V);
            if (user.Volumes?.Count == 0)
                return default(V);
            return user.Volumes.FirstOrDefault(v => v.Volume[0] == volume);
        }

        /// <summary>
        /// Moves the user into the ghost firm from Consts so that records they created keep their
        /// owner. Also empties the volume list, resets the seller option to NotSet and locks the
        /// account.
        /// </summary>
        public static void SetDeleted<V>(this IUserWithVolumes<V> user) where V : IUserVolume
        {
            user.FirmGuid = Data.Consts.GhostedUsersFirmId;
            user.Volumes?.Clear();

            user.MarketSellerOption = MarketSellerOptions.NotSet;

            user.IsLockedOut = true;
        }

        /// <summary>
        /// Takes the first setting that is not NotSet, checking the user, then the firm, then the
        /// user type, and falls back to Disabled. For example, a NotSet user whose firm has a set
        /// option gets the firm's value, whatever the user type says.
        /// </summary>
        public static MarketSellerOptions MarketSellerOptionResolved(this IUserBase user, IUserType userType, IDirectory userFirm)
        {
            // this should never happen
            if (user == null)
                return MarketSellerOptions.Disabled;

            if (user.MarketSellerOption != MarketSellerOptions.NotSet)
                return user.MarketSellerOption;
            else if ((userFirm != null) && (userFirm.MarketSellerOption != MarketSellerOptions.NotSet))
                return userFirm.MarketSellerOption;
            else if ((userType != null) && (userType.MarketSellerOption != MarketSellerOptions.NotSet))
                return userType.MarketSellerOption;
            else
                return MarketSellerOptions.Disabled;
        }

        /// <summary>
        /// Uses the same precedence as the seller option, but when nothing is set anywhere the
        /// result is Enabled rather than Disabled.
        /// </summary>
        public static MarketBuyerOptions MarketBuyerOptionResolved(this IUserBase user, IUserType userType, IDirectory userFirm)
        {
            // this should never happen
            if (user == null)
                return MarketBuyerOptions.Disabled;

            if (user.MarketBuyerOption != MarketBuyerOptions.NotSet)
                return user.MarketBuyerOption;
            else if ((userFirm != null) && (userFirm.MarketBuyerOption != MarketBuyerOptions.NotSet))
                return userFirm.MarketBuyerOption;
            else if ((userType != null) && (userType.MarketBuyerOption != MarketBuyerOptions.NotSet))
                return userType.MarketBuyerOption;
            else
                return MarketBuyerOptions.Enabled;
        }
    }
}
