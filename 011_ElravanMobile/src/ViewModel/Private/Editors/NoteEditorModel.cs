/*
 * Edit form for a note or task. It copies the note's fields into bindable properties, loads the
 * contacts of the note's listing for a picker, and writes the edited values back on save.
 * OnItemChanged runs on first activation and fetches contacts and the listing asynchronously. It
 * fills the picker on the main thread and clears IsModified there; any later edit to one of the
 * five tracked properties sets it again. Saving validates, maps the blank picker entry to no
 * contact, and stamps who changed the follow-up and completion dates when they differ from the
 * loaded ones.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private.Editors
{
    public class NoteEditorModel : ItemViewModelBase<INote>
    {
        #region Fields

        private string _noteText;
        private DateTimeOffset? _noteDate;
        private DateTimeOffset? _followUpDate;
        private DateTimeOffset? _completeDate;
        private IContact _contact;
        private bool _canComplete;

        /// <summary>
        /// Follow-up and completion dates as loaded; SaveItem compares against them to decide
        /// whether to restamp the follow-up and completion user.
        /// </summary>
        private DateTimeOffset? _followupDateOrig;
        private DateTimeOffset? _completeDateOrig;

        private string _completeUsername;

        #endregion Fields


        #region Constructors

        public NoteEditorModel(INote note)
            : base(note)
        {
            Title = "Note Editor";

            // Enabled only while no completion date is set, a looser test than CanComplete, which
            // also needs a follow-up date.
            MarkCompleteCommand = new Command(DoMarkComplete, () => !CompleteDate.HasValue);
        }

        /// <summary>
        /// The base stores the item without loading it into the fields (and its listing's
        /// contacts), so the first activation, once the editor shows, loads them.
        /// </summary>
        public override async Task Activated(object sender = null)
        {
            // Later activations skip the reload, so fields already edited are not overwritten.
            if (!IsActivated)
                OnItemChanged();
            await base.Activated(sender);
        }

        #endregion Constructors


        #region Properties

        [Display(Name = "Note Text", Prompt = "(enter your note here)")]
        [Required(ErrorMessage = "Please enter some note text")]
        [DataType(DataType.MultilineText)]
        public string NoteText
        {
            get { return _noteText; }
            set
            {
                SetProperty(ref _noteText, value);
            }
        }

        [Display(Name = "Note Date")]
        [Required(ErrorMessage = "Please select the note's date")]
        [DataType(DataType.Date)]
        public DateTimeOffset? NoteDate
        {
            get { return _noteDate; }
            set
            {
                SetProperty(ref _noteDate, value);
            }
        }

        [Display(Name = "Follow-Up By")]
        [DataType(DataType.Date)]
        public DateTimeOffset? FollowUpDate
        {
            get { return _followUpDate; }
            set
            {
                SetProperty(ref _followUpDate, value);
                // Changing either date recomputes CanComplete.
                SetCanComplete();
            }
        }

        [Display(Name = "Completed On")]
        [DataType(DataType.Date)]
        public DateTimeOffset? CompleteDate
        {
            get { return _completeDate; }
            set
            {
                SetProperty(ref _completeDate, value);
                SetCanComplete();
            }
        }

        /// <summary>
        /// The completing user's name, set from the note or by DoMarkComplete. SaveItem does not
        /// write it back and sets the note's value itself when the completion date changed.
        /// </summary>
        public String CompleteUsername
        {
            get { return _completeUsername; }
            set
            {
                SetProperty(ref _completeUsername, value);
            }
        }

        [Display(Name = "Contact")]
        [Picker(false, "ContactName", "RowId")]
        public IContact Contact
        {
            get { return _contact; }
            set
            {
                SetProperty(ref _contact, value);
            }
        }

        public bool CanComplete
        {
            get { return _canComplete; }
            set
            {
                SetProperty(ref _canComplete, value);
            }
        }

        /// <summary>
        /// Picker source: the listing's contacts plus a blank first entry whose empty RowId means
        /// no contact.
        /// </summary>
        public ObservableCollection<IContact> Contacts { get; } = new ObservableCollection<IContact>();

        private ICard _listing;
        public ICard Listing { get => _listing; private set => SetProperty(ref _listing, value); }
        
        #endregion Properties


        #region Methods

        private void SetCanComplete()
        {
            // Example: a follow-up date with no completion date gives true; once a completion date
            // exists, or with no follow-up date, it is false.
            CanComplete = _followUpDate.HasValue && !CompleteDate.HasValue;
        }

        protected override async void OnItemChanged()
        {
            // These assignments can set IsModified through OnPropertyChanged; the main-thread
            // callback below clears it once loading finishes.
            NoteText = Item?.NoteText;
            NoteDate = Item?.NoteDate;
            FollowUpDate = Item?.FollowUpDate;
            CompleteDate = Item?.CompleteDate;
            CompleteUsername = Item?.CompleteUsername;

            // The command's enabled state depends on CompleteDate, so it is re-queried after
            // loading.
            MarkCompleteCommand?.ChangeCanExecute();

            Contacts.Clear();

            IContact selectedContact = null;

            if (Item != null)
            {
                // When FirmId is null, a newly generated Guid is passed in its place.
                var contacts = await Database.Current.Core.GetContactsForListingAsync(Item.CardGuid, Database.Current.FirmId ?? Guid.NewGuid()).ConfigureAwait(false);

                var listing = await Database.Current.GetCardAsync(Item.CardGuid, Item.IsUserCard);
                // A listing gets its book name, which the header shows, as the e-book's listings do.
                if (listing is IDirectory directory)
                    await directory.InitializeForBookAsync(new Cache(Database.Current.EBook));

                // Contacts is bound to the picker, so it is filled on the main thread; after
                // ConfigureAwait(false) above, this code may otherwise run off it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var c in contacts)
                    {
                        Contacts.Add(c);

                        if (c.RowId == Item.ContactId)
                        {
                            selectedContact = c;
                        }
                    }

                    // The blank entry is inserted after the loop so it heads the list; SaveItem
                    // turns its empty RowId back into no contact.
                    Contacts.Insert(0, new Contact() { RowId = Guid.Empty, ContactName = String.Empty });

                    Listing = listing;

                    //  if the listing is a user card, returns will still be null.  A new listing is required.
                    if (Listing == null)
                    {
                        Listing = Item.CreateCard<UserCard>();
                    }
                    // The note's saved contact is preselected once the picker's list is filled;
                    // that is not an edit.
                    Contact = selectedContact;
                    IsModified = false;
                });
            }

            _followupDateOrig = Item?.FollowUpDate;
            _completeDateOrig = Item?.CompleteDate;

            base.OnItemChanged();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only these five properties count as edits; CompleteUsername, CanComplete and Listing
            // do not.
            if (propertyName == nameof(NoteText) ||
                propertyName == nameof(NoteDate) ||
                propertyName == nameof(FollowUpDate) ||
                propertyName == nameof(CompleteDate) ||
                propertyName == nameof(Contact))
            {
                IsModified = true;
            }
        }

        #region Command Methods

        public Command MarkCompleteCommand { get; }

        private void DoMarkComplete()
        {
            CompleteDate = DateTimeOffset.Now;
            CompleteUsername = Database.Current.User?.FullNameLF();
            // With CompleteDate now set, the command reports it can no longer run.
            MarkCompleteCommand.ChangeCanExecute();
        }

        #endregion  // Command Methods

        protected override async Task SaveItem()
        {
            try
            {
                BusyMessage = null;
                CanRetry = false;

                // A null note throws into the catch below, which shows the error instead of
                // saving.
                if (Item == null)
                {
                    throw new Exception("Note cannot be null");
                }

                // Failed validation shows every message in one alert and leaves the note
                // untouched.
                if (!IsValid(out var results))
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid Entries", $"Please correct the following:{Environment.NewLine}{ValidationHelpers.ResultsAsString(results)}", "Close");
                    return;
                }

                BusyMessage = "Saving Note...";
                IsBusy = true;

                var contactId = Contact?.RowId;

                // The blank picker entry has RowId Guid.Empty and is stored as no contact.
                if (contactId == Guid.Empty)
                {
                    contactId = null;
                }

                Item.NoteDate = NoteDate ?? DateTimeOffset.Now;
                Item.NoteText = NoteText;
                Item.FollowUpDate = FollowUpDate;
                Item.CompleteDate = CompleteDate;
                Item.ContactId = contactId;

                // With no contact, GetValueOrDefault yields a new random Guid that matches no
                // entry, so SetContact receives null; otherwise it receives the picked contact.
                Item.SetContact(Contacts.FirstOrDefault(c => c.RowId == contactId.GetValueOrDefault(Guid.NewGuid())));

                Item.ModifyDate = DateTimeOffset.Now;
                Item.ModifyUserId = Database.Current.UserId;

                // Example: a note loaded with follow-up date D and saved with D keeps its
                // follow-up user. Saving with a new date E, or setting one where there was none,
                // records the current user, and clearing the date changes nothing here.
                if (FollowUpDate != null && FollowUpDate != _followupDateOrig)
                {
                    //  the Follow-up date has changed

                    Item.FollowUpMemberId = Database.Current.UserId;
                    Item.FollowUpUsername = Database.Current.User?.FullNameLF();
                }

                if (CompleteDate != null && CompleteDate != _completeDateOrig)
                {
                    //  the complete date has changed

                    Item.CompleteMemberId = Database.Current.UserId;
                    Item.CompleteUsername = Database.Current.User?.FullNameLF();
                }

                // Persisting needs the note to be a Note; for any other type 'as' passes null.
                Database.Current.CoreCB.Save(Item as Note);

                // The base save runs only after the Couchbase save returned; an exception skips it
                // and goes to the catch.
                await base.SaveItem();

                IsBusy = false;
            }
            catch (Exception exc)
            {
                IsBusy = false;
                await new MessageDisplay().DisplayError(exc);
            }
        }

        #endregion Methods
    }
}
