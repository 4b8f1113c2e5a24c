using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.Core;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.Couchbase.Data;
using Elravan.Mobile.View.Private.Controls;
using Elravan.Mobile.View.Private.Editors;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Elravan.API.Search;
using Xamarin.Forms;
using MainThread = Xamarin.Essentials.MainThread;

namespace Elravan.Mobile.ViewModel.Private
{
    /// <summary>
    /// A list of notes
    /// </summary>
    public class NotesContactsModel : CollectionViewModelBase<INote>
    {
        private bool _isFilterShown;

        /// <summary>
        /// Constructor
        /// </summary>
        public NotesContactsModel(ListingWrapper wrapper = null, string[] documentIdFilter = null)
            : base(Couchbase.Database.Current.CoreCB, documentIdFilter ?? new string[] { "Note", "Contact" })
        {
            this.Items = new ObservableCollectionExtended<INote>();
            Wrapper = wrapper;
            Title = (wrapper == null ? "Notes / Tasks" : wrapper.Listing.CardName);

            // A user without a firm gets a random owner firm Guid, so the owner firm filter is
            // never empty.
            Options = new NoteSearchOptions()
            {
                PageSize = 25,
                UserId = Couchbase.Database.Current.UserId,
                OwnerFirmGuid = Couchbase.Database.Current.User?.FirmGuid ?? Guid.NewGuid()
            };
            // This is read once at construction. A later change to the user's rights is not
            // reflected until the model is rebuilt.
            IsCompanyAdmin = Couchbase.Database.Current.User?.IsCompanyAdmin() ?? false;

            FilterCommand = new Command(async () => await GetItems(), () => true);
            IsFilterShown = false;
            HasMoreItems = true;

            // The listing and add commands are enabled only when the model was built for a single
            // listing.
            ViewListingCommand = new Command(async () => await FrameModel.Current.Navigation.PushModalAsync(new CardEditor(Wrapper.Listing)), () => Wrapper != null);
            AddNoteCommand = new Command(async () => await DoAddNote(), () => Wrapper != null);
            // Editing, deleting and completing require the current user to be allowed to edit the
            // note. Completing also requires a task that can be completed and is not already
            // complete.
            EditCommand = new Command<INote>(async (INote n) => await DoEditNote(n), n => n == null ? false : n.CanEdit(Couchbase.Database.Current.User));
            DeleteNoteCommand = new Command<INote>(async (INote n) => await DoDeleteNote(n), n => n == null ? false : n.CanEdit(Couchbase.Database.Current.User));
            CompleteNoteCommand = new Command<INote>(async (INote n) => await DoCompleteNote(n), n => n == null ? false : n.CanEdit(Couchbase.Database.Current.User) && n.CanComplete() && !n.IsComplete());
            NoteActionCommand = new Command<NoteActionItem>(async (NoteActionItem n) => await DoNoteAction(n));
            ShowHideFilterCommand = new Command(() => IsFilterShown = !IsFilterShown);
            ResetFilterCommand = new Command(() => DoResetFilter());

            AddContactCommand = new Command(async () => await DoAddContact(), () => CanAddContact);
            EditContactCommand = new Command<IContact>(async c => await DoEditContact(c), CanEditContact);
            DeleteContactCommand = new Command<IContact>(async c => await DoDeleteContact(c), CanEditContact);
            ContactActionCommand = new Command<ContactActionItem>(async i => await DoContactAction(i));
        }

        /// <summary>
        /// Indicates whether the current user is a company admin - has delete rights
        /// </summary>
        public bool IsCompanyAdmin { get; }

        /// <summary>
        /// Contacts associated with the card
        /// </summary>
        public ObservableCollectionExtended<IContact> Contacts { get; } = new ObservableCollectionExtended<IContact>();

        /// <summary>
        /// Listing wrapper, if we're dealing with a listing
        /// </summary>
        public ListingWrapper Wrapper { get; }

        /// <summary>
        /// Search options
        /// </summary>
        public NoteSearchOptions Options { get; }

        /// <summary>
        /// Event handler for when a bindable value changes on the search options
        /// </summary>
        private void Options_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filter edits made before initialisation has finished are ignored, so they do not
            // start a query before Options is loaded.
            if (!IsActivated) return;

            switch (e.PropertyName)
            {
                case nameof(Options.SearchText):
                case nameof(Options.Status):
                case nameof(Options.FilterUserId):
                case nameof(Options.StartDate):
                case nameof(Options.EndDate):
                    // Each relevant filter change starts a full reload from page 0, because
                    // GetItems clears by default.
                    MainThread.BeginInvokeOnMainThread(async () => await GetItems());
                    break;
            }
        }

        /// <summary>
        /// Do the action when resetting the filter
        /// </summary>
        private void DoResetFilter()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Turning IsActivated off stops Options_PropertyChanged from starting a reload
                    // for each property that Reset changes. Without it, the single GetItems below
                    // would be repeated once per changed filter field.
                    IsActivated = false;

                    Options.Reset();
                    // After a reset, the user filter is set back to the current user's own row, or
                    // to null if that user is not in the list.
                    Options.FilterUser = Options.Users.FirstOrDefault(ur => ur.RowId == Options.UserId);
                    await GetItems();
                }
                finally
                {
                    // This is in a finally block so that filter changes resume even if the reset
                    // or reload throws.
                    IsActivated = true;
                }
            });
        }

        /// <summary>
        /// Command for filtering the notes list
        /// </summary>
        public Command FilterCommand { get; }

        /// <summary>
        /// Command for viewing the listing, if assigned
        /// </summary>
        public Command ViewListingCommand { get; }

        /// <summary>
        /// Command to call when the user wants to add a note
        /// </summary>
        public Command AddNoteCommand { get; }

        /// <summary>
        /// Command to call when the user wants to edit a note
        /// </summary>
        public Command<INote> EditCommand { get; }

        /// <summary>
        /// Command to call when the user wants to delete a note
        /// </summary>
        public Command<INote> DeleteNoteCommand { get; }

        /// <summary>
        /// Command to call when the user wants to complete a note
        /// </summary>
        public Command<INote> CompleteNoteCommand { get; }

        /// <summary>
        /// Command to call when the user clicks a note action
        /// </summary>
        public Command<NoteActionItem> NoteActionCommand { get; }

        /// <summary>
        /// Indicates whether the filter area is shown
        /// </summary>
        public bool IsFilterShown
        {
            get { return _isFilterShown; }
            set { SetProperty(ref _isFilterShown, value); }
        }

        /// <summary>
        /// Command to show or hide the filter area
        /// </summary>
        public Command ShowHideFilterCommand { get; }

        /// <summary>
        /// Command to reset the filter
        /// </summary>
        public Command ResetFilterCommand { get; }

        /// <summary>
        /// Command to add a contact
        /// </summary>
        public Command AddContactCommand { get; }

        /// <summary>
        /// Command to edit a contact
        /// </summary>
        public Command<IContact> EditContactCommand { get; }

        /// <summary>
        /// Command to delete a contact
        /// </summary>
        public Command<IContact> DeleteContactCommand { get; }

        /// <summary>
        /// Command to call when the user clicks a contact action
        /// </summary>
        public Command<ContactActionItem> ContactActionCommand { get; }

        /// <summary>
        /// Actions to take when the database is open
        /// </summary>
        protected override async Task DoInitNowThatDatabaseIsOpen()
        {
            // Initialisation runs only once. A second call after activation would otherwise
            // subscribe to PropertyChanged again and double every reload.
            if (IsActivated) return;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Options must be initialised before the handler is attached. Otherwise the values
                // set during initialisation would trigger reloads.
                await Options.InitializeAsync(Couchbase.Database.Current.Core);
                Options.PropertyChanged += Options_PropertyChanged;
                await base.DoInitNowThatDatabaseIsOpen();
                await GetItems();
            });

            // This is set only after the first load finishes, so that load is not repeated by
            // property changes raised along the way.
            IsActivated = true;
        }

        /// <summary>
        /// Get items from the database
        /// </summary>
        /// <param name="clearAll">Clear any existing items before getting</param>
        /// <param name="insertNotAppend">Insert the items into the collection rather than appending them</param>
        protected override async Task GetItems(bool clearAll = true, bool insertNotAppend = false)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    IsBusy = true;

                    if (clearAll)
                    {
                        Items.Clear();
                        Contacts.Clear();
                        // A cleared list always restarts at page 0. A load that is not cleared, as
                        // in LoadMore, continues from the stored PageIndex.
                        Options.PageIndex = 0;
                    }

                    // A missing FirmId is replaced with a new random Guid, so the queries always
                    // get a non-null firm id.
                    Guid firmId = Couchbase.Database.Current.FirmId ?? Guid.NewGuid();

                    int itemCount = 0;

                    // looking at just a listing's notes and contacts, or the firm's notes?
                    if (Wrapper != null)
                    {
                        // for now we ignore quick search text and just look for the notes by the listing
                        foreach (INote n in (await Couchbase.Database.Current.Core.GetNotesForCardAsync(Wrapper.DataItemId, firmId)).OrderByDescending(n => n.NoteDate))
                        {
                            Items.Add(n);
                            itemCount++;
                        }

                        foreach (IContact c in await Couchbase.Database.Current.Core.GetContactsForListingAsync(Wrapper.DataItemId, firmId))
                        {
                            Contacts.Add(c);
                        }
                    }
                    else
                    {
                        foreach (INote n in await Couchbase.Database.Current.Core.FindNotesAsync(Options))
                        {
                            Items.Add(n);
                            itemCount++;
                        }
                    }

                    HasItems = Items.Count > 0;
                    // PageIndex moves forward after every fetch, so the next LoadMore asks for the
                    // following page.
                    Options.PageIndex++;
                    // A full page means more may follow. With PageSize 25, 25 returned sets
                    // HasMoreItems to true and 24 sets it to false. In listing mode all notes come
                    // back at once, so a listing with 25 or more notes still reports more.
                    HasMoreItems = itemCount >= Options.PageSize;

                    IsBusy = false;
                }
                catch (Exception exc)
                {
                    IsBusy = false;
                    SetError(exc);
                }
            });
        }

        /// <summary>
        /// Load more items when the scrollbar gets towards the end
        /// </summary>
        protected override async Task LoadMore()
        {
            // This passes false so that existing items are kept and the next page is appended.
            await GetItems(false);
        }

        /// <summary>
        /// Handle database changes
        /// </summary>
        protected override void DocumentChanged(string documentId)
        {
            // Document ids take the form "Type~Guid", for example "Note~<guid>". Guid.Parse throws
            // if the part after the first '~' is missing or is not a Guid.
            string[] idParts = documentId.Split('~');
            Guid rowId = Guid.Parse(idParts[1]);

            switch (idParts[0])
            {
                case "Note":
                    // The note is read from the database on the calling thread. Only the
                    // collection changes are posted to the main thread, because the bound list
                    // must change there.
                    Note noteInDb = Couchbase.Database.Current.CoreCB.Get<Note>(documentId);
                    // A document can still be returned by Get after it has been deleted, so both
                    // checks are taken. Either one means the note leaves the list.
                    bool isDeleted = Couchbase.Database.Current.CoreCB.IsDeleted(documentId);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // see if we're showing it in the current list
                        INote noteInList = Items.FirstOrDefault(n => n.RowId == rowId);

                        // Rows are matched by RowId rather than by reference. The database returns
                        // a new object on each Get, so the stored copy replaces the old one in
                        // place and keeps its position.
                        if (noteInList != null)
                        {
                            if (noteInDb == null || isDeleted)
                            {
                                // remove it
                                Items.Remove(noteInList);
                            }
                            else
                            {
                                // replace it
                                Items[Items.IndexOf(noteInList)] = noteInDb;
                            }
                        }
                        else
                        {
                            // A note not yet shown is appended at the end, whatever the current
                            // sort order or filter. In listing mode only this listing's notes are.
                            if (noteInDb != null && (Wrapper == null || noteInDb.CardGuid == Wrapper.DataItemId))
                            {
                                // may be new to the list
                                Items.Add(noteInDb);
                            }
                        }
                    });
                    break;
                case "Contact":
                    // This follows the same RowId matching and replace-or-remove rules as notes,
                    // applied to Contacts.
                    Contact contactInDb = Couchbase.Database.Current.CoreCB.Get<Contact>(documentId);
                    bool contactIsDeleted = Couchbase.Database.Current.CoreCB.IsDeleted(documentId);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        IContact contactInList = Contacts.FirstOrDefault(n => n.RowId == rowId);

                        if (contactInList != null)
                        {
                            if (contactInDb == null || contactIsDeleted)
                            {
                                // remove it
                                Contacts.Remove(contactInList);
                            }
                            else
                            {
                                // replace it
                                Contacts[Contacts.IndexOf(contactInList)] = contactInDb;
                            }
                        }
                        else if (contactInDb != null && Wrapper != null && contactInDb.CardGuid == Wrapper.DataItemId)
                        {
                            // may be new to the list
                            Contacts.Add(contactInDb);
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// Do the work of adding a note
        /// </summary>
        private async Task DoAddNote()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (Wrapper.Listing == null)
                {
                    await Application.Current.MainPage.DisplayAlert("No Listing", "A note cannot be added because no listing has been selected.", "Close");
                    return;
                }

                Note n = new Note
                {
                    RowId = Guid.NewGuid(),
                    CreateDate = DateTimeOffset.Now,
                    CreateUserId = Couchbase.Database.Current.UserId,
                    NoteUserId = Couchbase.Database.Current.UserId,
                    Username = Couchbase.Database.Current.User?.FullNameLF(),
                    NoteDate = DateTimeOffset.Now,
                    CardGuid = Wrapper.Listing.RowId,
                    OwnerFirmGuid = Couchbase.Database.Current.User?.FirmGuid ?? Guid.NewGuid(),
                    Volume = Couchbase.Database.Current.CurrentVolumeLetter,
                };
                // This runs after the initializer so that the listing-derived fields are set on
                // the finished note.
                n.SetListing(Wrapper.Listing);

                // Only a new note is given the list, so that the editor can work with it. Edits
                // pass null.
                NoteEditor editor = new NoteEditor(n, Items);
                await FrameModel.Current.Navigation.PushModalAsync(editor);
            });
        }

        /// <summary>
        /// Do the work of editing a note
        /// </summary>
        private async Task DoEditNote(INote note)
        {
            // This check is repeated here because the action menu calls this method directly,
            // without going through the command's CanExecute.
            if (!EditCommand.CanExecute(note)) return;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                NoteEditor editor = new NoteEditor(note, null);
                await FrameModel.Current.Navigation.PushModalAsync(editor);
            });
        }

        /// <summary>
        /// Do the work of deleting a note
        /// </summary>
        private async Task DoDeleteNote(INote note)
        {
            if (!DeleteNoteCommand.CanExecute(note)) return;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                MessageDisplay md = new MessageDisplay();
                if (await md.DisplayAlert("Confirm Note Delete", "Are you sure you want to delete the selected note?", "Yes", "No") == true)
                {
                    try
                    {
                        // Only concrete Note objects are deleted. Any other INote implementation
                        // is silently left alone.
                        Note dbNote = note as Note;
                        if (dbNote != null)
                        {
                            Couchbase.Database.Current.CoreCB.Delete(dbNote);

                            // The note is removed at once rather than waiting for DocumentChanged.
                            // When the change event later arrives, it finds nothing to remove.
                            Items.Remove(dbNote);
                        }
                    }
                    catch (Exception ex)
                    {
                        await md.DisplayError(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Do the work of completing a note if the user confirms it
        /// </summary>
        private async Task DoCompleteNote(INote note)
        {
            if (!CompleteNoteCommand.CanExecute(note)) return;

            // Unlike the other actions, the confirmation is not explicitly marshalled to the main
            // thread here.
            MessageDisplay md = new MessageDisplay();
            if (await md.DisplayAlert("Complete Task", "Are you sure you want to mark this task as complete?", "Yes", "No") == true)
            {
                try
                {
                    // The note is marked complete in memory first and then saved. If the save
                    // fails, the in-memory object stays marked complete.
                    note.MarkComplete(Couchbase.Database.Current.User);
                    Couchbase.Database.Current.CoreCB.Save(note as Note);
                }
                catch (Exception ex)
                {
                    await md.DisplayError(ex);
                }
            }
        }

        /// <summary>
        /// Do the note menu item action
        /// </summary>
        private async Task DoNoteAction(NoteActionItem item)
        {
            switch (item.Action)
            {
                case NoteActions.Edit:
                    await DoEditNote(item.Note);
                    break;
                case NoteActions.Delete:
                    await DoDeleteNote(item.Note);
                    break;
                case NoteActions.Complete:
                    await DoCompleteNote(item.Note);
                    break;
            }
        }

        /// <summary>
        /// Do the work of adding a contact
        /// </summary>
        protected virtual async Task DoAddContact()
        {
            // Wrapper is not checked for null here. The command's CanExecute, CanAddContact, keeps
            // this from running without a listing.
            if (Wrapper.Listing == null)
            {
                await Application.Current.MainPage.DisplayAlert("No Listing", "A contact cannot be added because no listing has been selected.", "Close");
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                Contact contact = new Contact
                {
                    RowId = Guid.NewGuid(),
                    CreateDate = DateTimeOffset.Now,
                    CreateUserId = Couchbase.Database.Current.UserId,
                    OwnerFirmGuid = Couchbase.Database.Current.User?.FirmGuid ?? Guid.NewGuid(),

                    CardGuid = Wrapper.DataItemId,
                    Volume = Wrapper.Listing?.Volume,
                };

                // As with notes, only a new contact is given the Contacts list.
                ContactEditor editor = new ContactEditor(contact, Contacts);
                await FrameModel.Current.Navigation.PushModalAsync(editor);
            });
        }

        /// <summary>
        /// Indicates whether the user can add a contact
        /// </summary>
        protected virtual bool CanAddContact
        {
            get { return Wrapper != null; }
        }

        /// <summary>
        /// Indicates whether the user can edit a contact
        /// </summary>
        protected virtual bool CanEditContact(IContact contact)
        {
            // Contacts are editable only in listing mode and only when the user has edit rights on
            // the contact.
            if (Wrapper == null) return false;

            if (contact == null) return false;

            return contact.CanEdit(Couchbase.Database.Current.User);
        }

        /// <summary>
        /// Do the work of editing a contact
        /// </summary>
        private async Task DoEditContact(IContact contact)
        {
            if (!EditContactCommand.CanExecute(contact)) return;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                ContactEditor editor = new ContactEditor(contact, null);
                await FrameModel.Current.Navigation.PushModalAsync(editor);
            });
        }

        /// <summary>
        /// Do the work of deleting a contact
        /// </summary>
        private async Task DoDeleteContact(IContact contact)
        {
            if (!DeleteContactCommand.CanExecute(contact)) return;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                MessageDisplay md = new MessageDisplay();
                if (await md.DisplayAlert("Delete Contact", $"Are you sure you want to delete {contact.ContactName}?", "Yes", "No") == true)
                {
                    try
                    {
                        Couchbase.Database.Current.CoreCB.Delete(contact as Contact);
                        // The contact is removed at once, and the later change event is then a
                        // no-op.
                        Contacts.Remove(contact);
                    }
                    catch (Exception ex)
                    {
                        await md.DisplayError(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Do contact action item
        /// </summary>
        private async Task DoContactAction(ContactActionItem item)
        {
            switch (item.Action)
            {
                case ContactActions.Edit:
                    await DoEditContact(item.Contact);
                    break;
                case ContactActions.Delete:
                    await DoDeleteContact(item.Contact);
                    break;
                case ContactActions.CallPhone:
                case ContactActions.CallMobile:
                    // CallMobile dials the mobile number and CallPhone dials the main phone
                    // number.
                    Xamarin.Essentials.PhoneDialer.Open(
                        item.Action == ContactActions.CallMobile ? item.Contact.MobilePhone : item.Contact.Phone);
                    break;
                case ContactActions.Email:
                    // This opens the platform mail composer with an empty body, addressed to the
                    // contact's e-mail.
                    await Xamarin.Essentials.Email.ComposeAsync("Message from the e-RED BOOK", "", item.Contact.Email);
                    break;
            }
        }
    }
}
