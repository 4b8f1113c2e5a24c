using System;

namespace Elravan.API.Search
{
    public class UserCardGroupSearchOptions : SearchOptionsBase
    {
        /// <summary>
        /// FirmGuid can only be set here, so Reset cannot change the firm scope.
        /// </summary>
        public UserCardGroupSearchOptions(Guid firmGuid)
        {
            IsActive = true;
            FirmGuid = firmGuid;
        }

        /// <summary>
        /// Filter by IsActive
        /// </summary>
        public bool? IsActive { get; set; }

        /// <summary>
        /// Filter to the specific firm
        /// </summary>
        public Guid FirmGuid { get; }

        public override void Reset()
        {
            // Reset goes back to active groups only, matching the constructor.
            IsActive = true;
        }
    }
}
