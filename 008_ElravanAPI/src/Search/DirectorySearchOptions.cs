using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Elravan.API.Attributes;
using Elravan.API.Data;
using Elravan.API.Data.User;

namespace Elravan.API.Search
{
    /// <summary>
    /// Filter for directory listings. Only the members marked SearchOptionPersist are saved and
    /// restored between sessions, and the constructor default for DisplayStyle is Cards.
    /// </summary>
    [Serializable]
    public class DirectorySearchOptions : SearchOptionsBase
    {
        #region Properties

        private CardDisplayStyles _displayStyle;
        /// <summary>
        /// This is persisted but is not touched by Reset, so a saved display style survives a
        /// reset.
        /// </summary>
        [SearchOptionPersist]
        public CardDisplayStyles DisplayStyle
        {
            get { return _displayStyle; }
            set { this.SetProperty(ref _displayStyle, value); }
        }

        /// <summary>
        /// This is not persisted and not cleared by Reset, because it identifies who is searching
        /// rather than what to filter on.
        /// </summary>
        private Guid? _userId;
        /// <summary>
        /// The user performing the search.
        /// </summary>
        public Guid? UserId
        {
            get { return _userId; }
            set { this.SetProperty(ref _userId, value); }
        }

        private Guid? _filterUserId;
        /// <summary>
        /// The user's listings to select from
        /// </summary>
        [SearchOptionPersist]
        public Guid? FilterUserId
        {
            get { return _filterUserId; }
            set { this.SetProperty(ref _filterUserId, value); }
        }

        private string _cardName;
        /// <summary>
        /// A listing's name
        /// </summary>
        public string CardName
        {
            get { return _cardName; }
            set { this.SetProperty(ref _cardName, value); }
        }

        private string _address;
        /// <summary>
        /// A specific address to locate
        /// </summary>
        public string Address
        {
            get { return _address; }
            set { this.SetProperty(ref _address, value); }
        }

        /// <summary>
        /// Specific groups to search
        /// </summary>
        [SearchOptionPersist]
        public ObservableCollection<Guid> GroupIDs { get; } = new ObservableCollection<Guid>();

        private string _contact;
        /// <summary>
        /// Search for a contact
        /// </summary>
        public string Contact
        {
            get { return _contact; }
            set { this.SetProperty(ref _contact, value); }
        }

        private DateTimeOffset? _startDate;
        /// <summary>
        /// Starting date to filter listings on
        /// </summary>
        public DateTimeOffset? StartDate
        {
            get { return _startDate; }
            set { this.SetProperty(ref _startDate, value); }
        }

        private DateTimeOffset? _endDate;
        /// <summary>
        /// Ending date to filter listings on
        /// </summary>
        public DateTimeOffset? EndDate
        {
            get { return _endDate; }
            set { this.SetProperty(ref _endDate, value); }
        }

        /// <summary>
        /// All users that belong to a specific firm.
        /// </summary>
        public Dictionary<Guid, string> AllUsers { get; } = new Dictionary<Guid, string>();
        #endregion
        public DirectorySearchOptions()
        {
            DisplayStyle = CardDisplayStyles.Cards;
        }

        /// <summary>
        /// Clears the filter fields only. DisplayStyle, UserId and AllUsers keep their values.
        /// </summary>
        public override void Reset()
        {
            FilterUserId= null;
            CardName= null;
            Address = null;
            GroupIDs.Clear();
            Contact = null;
            StartDate=null;
            EndDate = null;
        }
    }
}
