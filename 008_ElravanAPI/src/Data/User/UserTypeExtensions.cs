/*
 * Answers permission questions about a user type from two sources, its Options bit flags and its
 * Tag string. IsAdmin and IsAgent accept either the flag or the tag, IsOffice, IsAdvertiser and
 * IsFuneralProfessional read the tag alone, IsAgentOrHigher combines three of them, and every
 * other method tests one Options flag. Every method returns false for a null user type, so callers
 * need no null check.
 */
using DorvaLix.CMS.API;

namespace Elravan.API.Data.User
{
    public static class UserTypeExtensions
    {
        public static bool IsAdmin(this IUserType userType)
        {
            // The IsAdmin flag must be fully set; failing that, a Tag of exactly "ADMIN" also
            // qualifies, compared case-sensitively, so "admin" does not.
            if (userType != null && (userType.Options & UserTypeOptions.IsAdmin) == UserTypeOptions.IsAdmin)
            {
                return true;
            }

            // For a null type, userType?.Tag is null and "ADMIN".Equals(null) is false, so nothing
            // throws.
            return "ADMIN".Equals(userType?.Tag);
        }

        public static bool IsOffice(this IUserType userType)
        {
            // Office status has no flag: only a Tag of exactly "STAFF" counts.
            return "STAFF".Equals(userType?.Tag);
        }

        public static bool IsAgent(this IUserType userType)
        {
            // Same shape as IsAdmin: the IsAgent flag, or a Tag of exactly "AGENT".
            if (userType != null && (userType.Options & UserTypeOptions.IsAgent) == UserTypeOptions.IsAgent)
            {
                return true;
            }

            return "AGENT".Equals(userType?.Tag);
        }

        public static bool IsAgentOrHigher(this IUserType userType)
        {
            // Any of the three roles qualifies; e.g. a type tagged "STAFF" with no flags passes
            // via IsOffice, and null falls through all three to false.
            if (userType.IsAgent() || userType.IsOffice() || userType.IsAdmin())
            {
                return true;
            }

            return false;
        }

        public static bool IsAdvertiser(this IUserType userType)
        {
            // Advertiser and funeral professional status come from an exact Tag match only.
            return "ADVERTISER".Equals(userType?.Tag);
        }

        public static bool IsFuneralProfessional(this IUserType userType)
        {
            return "FUNPROF".Equals(userType?.Tag);
        }

        public static bool AccessToOnlineDirectory(this IUserType userType)
        {
            // Every flag check from here on follows one pattern: null gives false, otherwise the
            // method's own flag must be fully set in Options; e.g. Options holding SearchByName
            // and AdvancedSearch pass those two methods and fail ZipCodeRadialSearch.
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.AccessToOnlineDirectory) == UserTypeOptions.AccessToOnlineDirectory;
        }

        public static bool ZipCodeRadialSearch(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.ZipCodeRadialSearch) == UserTypeOptions.ZipCodeRadialSearch;
        }

        public static bool SearchByName(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.SearchByName) == UserTypeOptions.SearchByName;
        }

        public static bool AdvancedSearch(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.AdvancedSearch) == UserTypeOptions.AdvancedSearch;
        }

        public static bool SearchByState(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.SearchByState) == UserTypeOptions.SearchByState;
        }

        public static bool CountySearch(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.CountySearch) == UserTypeOptions.CountySearch;
        }

        public static bool AreaCodeSearch(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.AreaCodeSearch) == UserTypeOptions.AreaCodeSearch;
        }

        public static bool AccessToEBook(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            // E-book access is separate from online directory access; each has its own flag and
            // neither implies the other here.
            return (userType.Options & UserTypeOptions.AccessToEBook) == UserTypeOptions.AccessToEBook;
        }

        public static bool CanSuggestLineListingChanges(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.CanSuggestLineListingChanges) == UserTypeOptions.CanSuggestLineListingChanges;
        }

        public static bool IndustryObitSection(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.IndustryObitSection) == UserTypeOptions.IndustryObitSection;
        }

        public static bool CreateLabelsForTerritory(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.CreateLabelsForTerritory) == UserTypeOptions.CreateLabelsForTerritory;
        }

        public static bool MappingAbilities(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.MappingAbilities) == UserTypeOptions.MappingAbilities;
        }

        public static bool VerifiedByEMail(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            // Verification is read from a stored flag; no email check happens here.
            return (userType.Options & UserTypeOptions.VerifiedByEMail) == UserTypeOptions.VerifiedByEMail;
        }

        public static bool AttachedToFuneralCompanyInBook(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            // Attachment is likewise only a flag; no company or card lookup takes place.
            return (userType.Options & UserTypeOptions.AttachedToFuneralCompanyInBook) == UserTypeOptions.AttachedToFuneralCompanyInBook;
        }

        public static bool AttachedToAnAdvertiser(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.AttachedToAnAdvertiser) == UserTypeOptions.AttachedToAnAdvertiser;
        }

        public static bool IsPublic(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            // Public status is a flag, unlike the tag-based role checks, so a type tagged
            // "ADVERTISER" is public only when IsPublic is set.
            return (userType.Options & UserTypeOptions.IsPublic) == UserTypeOptions.IsPublic;
        }

        public static bool AccessReports(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            // Tags never grant these capabilities: a type tagged "ADMIN" without the AccessReports
            // flag still gets false here.
            return (userType.Options & UserTypeOptions.AccessReports) == UserTypeOptions.AccessReports;
        }

        public static bool CanAccessBetaCode(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            return (userType.Options & UserTypeOptions.CanAccessBetaCode) == UserTypeOptions.CanAccessBetaCode;
        }

        public static bool CanSendAdCopy(this IUserType userType)
        {
            if (userType == null)
            {
                return false;
            }

            // As in the other flag checks, an unset CanSendAdCopy bit or a null type gives false.
            return (userType.Options & UserTypeOptions.CanSendAdCopy) == UserTypeOptions.CanSendAdCopy;
        }
    }
}
