/*
 * Holds the filters for a message search: an area, a date range, a version string and a user.
 * Every property raises change notifications through SetProperty, and Reset clears all five,
 * setting the area to NotSet and the rest to null. No property is marked SearchOptionPersist, so
 * none of them is listed for saving.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Attributes;
using Elravan.API.Data;
using Elravan.API.Data.Communication;
using System;

namespace Elravan.API.Search
{
    public class MessageSearchOptions : SearchOptionsBase
    {
        #region Properties

        private MessageAreas _area;
        public MessageAreas Area
        {
            get { return _area; }
            set { this.SetProperty(ref _area, value); }
        }

        private DateTimeOffset? _startDate;
        public DateTimeOffset? StartDate
        {
            get { return _startDate; }
            set { this.SetProperty(ref _startDate, value); }
        }

        private DateTimeOffset? _endDate;
        public DateTimeOffset? EndDate
        {
            get { return _endDate; }
            set { this.SetProperty(ref _endDate, value); }
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            set { this.SetProperty(ref _version, value); }
        }

        private Guid? _userId;
        public Guid? UserId
        {
            get { return _userId; }
            set { this.SetProperty(ref _userId, value); }
        }
        #endregion

        /// <summary>
        /// With no constructor, a new instance starts from the language defaults; calling Reset
        /// sets the area explicitly to NotSet.
        /// </summary>
        public override void Reset()
        {
            Area = MessageAreas.NotSet;
            StartDate = null;
            EndDate = null;
            Version = null;
            UserId = null;
        }
    }
}
