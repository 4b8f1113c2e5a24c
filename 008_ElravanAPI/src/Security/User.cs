/*
 * Holds a signed-in user's profile, flags, download token, volumes and friend ids. It derives
 * display names and the newest volume from the stored values. The two name properties are marked
 * JsonIgnore, so they are computed on each read and left out of serialization.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using Elravan.API.Data.User;
using System;
using System.Linq;

namespace Elravan.API.Security
{
    public class User
    {
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public Guid? ListingId { get; set; }
        /// <summary>
        /// Starts with FirstName when it is not blank, then passes LastName to AppendToken with a
        /// space as the separator.
        /// </summary>
        [JsonIgnore]
        public string FullName
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                if (!string.IsNullOrWhiteSpace(FirstName)) sb.Append(FirstName);
                sb.AppendToken(LastName, ' ');
                return sb.ToString();
            }
        }

        /// <summary>
        /// Reverses the order: LastName first when not blank, then FirstName through AppendToken
        /// with ", " as the separator.
        /// </summary>
        [JsonIgnore]
        public string FullNameLF
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                if (!string.IsNullOrWhiteSpace(LastName)) sb.Append(LastName);
                sb.AppendToken(FirstName, ", ");
                return sb.ToString();
            }
        }

        public string WorkPhone { get; set; }

        public bool IsApproved { get; set; }

        public bool IsCompanyAdmin { get; set; }

        public DateTime? AuthenticatedOn { get; set; }

        public Guid? DownloadToken { get; set; }

        public UserTypeOptions Options { get; set; }

        public UserVolume[] Volumes { get; set; }

        /// <summary>
        /// Returns null when Volumes is null or empty. Otherwise it returns the Volume of the entry
        /// with the largest BookYear; for years 2019 and 2021 it picks the 2021 entry.
        /// OrderByDescending is stable, so on equal years the earlier array entry wins.
        /// </summary>
        public string HighestVolume
        {
            get
            {
                if (Volumes == null || Volumes.Length == 0) return null;
                return Volumes.OrderByDescending(v => v.BookYear).First().Volume;
            }
        }

        public Guid[] Friends { get; set; }
    }
}
