/*
 * Holds the filters for a note search and keeps the user filter in two synchronized forms: the
 * FilterUserId value that is persisted and the selected entry of the Users picker. Picking a user
 * in the list sets FilterUserId through Users_SelectedItemChanged, and setting FilterUserId
 * reselects the matching list entry in OnPropertyChanged; the _inFilterUserIdChange flag stops the
 * second step from feeding back into the first. InitializeAsync fills Users with an "(all)" entry
 * and the firm's users, so OwnerFirmGuid and any restored FilterUserId must be set before it runs
 * for the right entry to be selected.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Attributes;
using Elravan.API.Data.User;
using Elravan.API.Search.Result;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DAttrs = System.ComponentModel.DataAnnotations;

namespace Elravan.API.Search
{
    [Serializable]
    public class NoteSearchOptions : SearchOptionsBase
    {
        #region Public Class Properties

        /// <summary>
        /// The user searching (this is used to check if user is pre-auth'd to see or modify a card)
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// The user's firm (this is used to show firm users by default in the 'Users' picker).
        /// </summary>
        public Guid OwnerFirmGuid { get; set; }
        #endregion

        #region Public Properties

        public ObservableCollectionExtended<ITerritory> Territories { get; set; } = new ObservableCollectionExtended<ITerritory>();

        private Guid? _cardGuid;
        public Guid? CardGuid
        {
            get { return _cardGuid; }
            set { this.SetProperty(ref _cardGuid, value); }
        }

        private NoteStatuses _status;
        [SearchOptionPersist]
        [DAttrs.Display(Name = "Status", Prompt = "(select a status)")]
        [EnumList(typeof(NoteStatuses), false, null)]
        public NoteStatuses Status
        {
            get { return _status; }
            set { this.SetProperty(ref _status, value); }
        }

        /// <summary>
        /// Firm Users and External users in the territory
        /// </summary>
        public ObservableCollectionExtended<UserResult> Users { get; } = new ObservableCollectionExtended<UserResult>();

        // Description for the caption
        [DAttrs.Display(Name = "User")]
        [Picker(false, "FullName", null)]
        public UserResult FilterUser
        {
            get
            {
                // No backing field: the filter user is whatever entry Users currently has
                // selected, so reading and writing this property act on the picker.
                return Users.SelectedItem;
            }
            set
            {
                Users.SelectedItem = value;
            }
        }

        private Guid? _filterUserId;
        /// <summary>
        /// To filter on an individual assigned to a note
        /// </summary>
        [SearchOptionPersist]
        public Guid? FilterUserId
        {
            get { return _filterUserId; }
            // Guid.Empty is stored as null, so the "(all)" entry, whose RowId is Guid.Empty, and a
            // cleared filter end up as the same value.
            set { this.SetProperty(ref _filterUserId, value == Guid.Empty ? default(Guid?) : value); }
        }

        private DateTimeOffset? _startDate;
        [DAttrs.Display(Name = "Newer Than")]
        [DAttrs.DataType(DAttrs.DataType.Date)]
        public DateTimeOffset? StartDate
        {
            get { return _startDate; }
            set { this.SetProperty(ref _startDate, value); }
        }

        private DateTimeOffset? _endDate;
        [DAttrs.Display(Name = "End Date")]
        [DAttrs.DataType(DAttrs.DataType.Date)]
        public DateTimeOffset? EndDate
        {
            get { return _endDate; }
            set { this.SetProperty(ref _endDate, value); }
        }

        private string _searchText;
        [DAttrs.Display(Name = "Search Text", Prompt = "(search note, location, contact)")]
        [DAttrs.StringLength(100, ErrorMessage = "Please enter no more than 100 characters.")]
        public string SearchText
        {
            get { return _searchText; }
            set { this.SetProperty(ref _searchText, value); }
        }

        /// <summary>
        /// Display style for Cards view
        /// </summary>
        #region Persist Display Style
        [SearchOptionPersist]
        public CardDisplayStyles DisplayStyle { get; set; }
        #endregion

        /// <summary>
        /// Include card data in results
        /// </summary>
        public bool IncludeListingData { get; set; }
        #endregion

        #region Private Fields
        /// <summary>
        /// True only while OnPropertyChanged is reselecting the list entry, so the
        /// selection-changed handler does not write FilterUserId back during that update.
        /// </summary>
        private bool _inFilterUserIdChange;
        #endregion

        #region Constructor
        public NoteSearchOptions()
        {
            Status = NoteStatuses.NotSet;
            DisplayStyle = CardDisplayStyles.Cards;
            // Subscribing here is what makes a picker choice update FilterUserId for the whole
            // life of the instance.
            Users.SelectedItemChanged += Users_SelectedItemChanged;
        }
        #endregion

        #region Event Handlers
        private void Users_SelectedItemChanged(object sender, EventArgs e)
        {
            // Ignores selection changes made by OnPropertyChanged itself, which would otherwise
            // set FilterUserId again from inside its own change notification.
            if (_inFilterUserIdChange)
                return;

            // A cleared selection gives null and the "(all)" entry gives Guid.Empty; both become
            // null so either one removes the user filter.
            Guid? fUid = Users.SelectedItem?.RowId;
            if (fUid == null || fUid == Guid.Empty)
                fUid = null;
            FilterUserId = fUid;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(FilterUserId):
                    _inFilterUserIdChange = true;
                    // With no filter the lookup uses Guid.Empty and lands on the "(all)" entry
                    // once InitializeAsync has added it; if no entry matches, FirstOrDefault gives
                    // null and the selection is cleared.
                    Users.SelectedItem = Users.FirstOrDefault(u => u.RowId == FilterUserId.GetValueOrDefault(Guid.Empty));
                    _inFilterUserIdChange = false;
                    break;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Sets Status to Open, while the constructor starts at NotSet, so a reset instance filters
        /// on open notes. Setting FilterUserId to null also moves the picker back to "(all)"
        /// through OnPropertyChanged.
        /// </summary>
        public override void Reset()
        {
            CardGuid = null;
            Status = NoteStatuses.Open;
            FilterUserId = null;
            StartDate = null;
            EndDate = null;
            SearchText = null;
        }

        /// <summary>
        /// Each call appends to Users without clearing it. The "(all)" entry is added first so it
        /// sits at index 0 and is what Users[0] selects when no user is filtered; firm users then
        /// follow in order of FullNameLF.
        /// </summary>
        public virtual async Task InitializeAsync(Data.IDatabaseCoreBase core)
        {
            // Add "(all)" selection
            Users.Add(new UserResult(null)
            {
                RowId = Guid.Empty,
                LastName = "(all)",
            });

            // Select "(all)" when no user is filtered
            if ((FilterUserId ?? Guid.Empty) == Guid.Empty)
                Users.SelectedItem = Users[0];

            // Add Firm Users
            foreach (var u in (await core.GetUsersInCompanyAsync(this.OwnerFirmGuid)).OrderBy(u => u.FullNameLF()))
            {
                var ux = new UserResult(u);
                Users.Add(ux);
                // A restored FilterUserId selects its user as soon as that user is added; the
                // handler then writes the same id back, which leaves the filter unchanged.
                if (ux.RowId == FilterUserId)
                    Users.SelectedItem = ux;
            }
        }
        #endregion
    }
}
