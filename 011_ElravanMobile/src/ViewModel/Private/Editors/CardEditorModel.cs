using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;
using Elravan.Mobile.Properties;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private.Editors
{
    /// <summary>
    /// Editor for a listing card: shows its phones, emails, websites, ad image, contacts and notes,
    /// and saves which of the user's groups hold the card.
    /// </summary>
    public class CardEditorModel : ItemViewModelBase<ICard>
    {
        public CardEditorModel(ICard card) : base(card)
        {
            CardId = card?.RowId;

            Initialize();

            // The base stores the card without filling its emails, websites and ad image.
            OnItemChanged();
        }

        /// <summary>
        /// Used when only the id is known; the card is loaded from the database on first
        /// activation, using isUserCard to choose where to look.
        /// </summary>
        public CardEditorModel(Guid? cardId, bool isUserCard) : base(null)
        {
            CardId = cardId;
            IsUserCard = isUserCard;

            Initialize();
        }

        private void Initialize()
        {
            Title = Resources.CardEditor_Title;

            // The commands are built here so both constructors share them; each can always
            // execute.
            PhoneCommand = new Command<string>(PhoneCommandHandler, p => true);
            EmailCommand = new Command<string>(async e => await EmailCommandHandler(e), e => true);
            WebsiteCommand = new Command<string>(async w => await WebsiteCommandHandler(w), w => true);
        }


        /// <summary>
        /// The card id
        /// </summary>
        protected Guid? CardId { get; }

        /// <summary>
        /// True if owned by the user, otherwise false
        /// </summary>
        protected bool IsUserCard { get; }

        /// <summary>
        /// Bindable notification that the ad image source value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        public ImageSource AdImageSource
        {
            get => _adImageSource;
            set => SetProperty(ref _adImageSource, value);
        } private ImageSource _adImageSource;

        /// <summary>
        /// Bindable notification that the has email value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        public bool HasEmail
        {
            get => _hasEmail;
            set => SetProperty(ref _hasEmail, value);
        } private bool _hasEmail;


        /// <summary>
        /// Bindable notification that the has website value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        public bool HasWebsite
        {
            get => _hasWebsite;
            set => SetProperty(ref _hasWebsite, value);
        } private bool _hasWebsite;


        /// <summary>
        /// A collection of card emails
        /// </summary>
        public ObservableCollection<string> Emails { get; } = new ObservableCollection<string>();

        /// <summary>
        /// A collection of card websites
        /// </summary>
        public ObservableCollection<string> Websites { get; } = new ObservableCollection<string>();

        /// <summary>
        /// A collection of card contacts associated with the card
        /// </summary>
        public ObservableCollection<IContact> Contacts { get; } = new ObservableCollection<IContact>();

        /// <summary>
        /// Notes associated with the card
        /// </summary>
        public ObservableCollection<INote> Notes { get; } = new ObservableCollection<INote>();

        /// <summary>
        /// Group selection item to determine which groups the card is currently a part of
        /// </summary>
        public ObservableCollection<CardGroupSelectorItem> Groups { get; } = new ObservableCollection<CardGroupSelectorItem>();

        /// <summary>
        /// Bindable notification that the user is an agent or higher user type has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        public bool UserIsAgentOrHigher
        {
            get => _userIsAgentOrHigher;
            protected set => SetProperty(ref _userIsAgentOrHigher, value);
        } private bool _userIsAgentOrHigher;

        /// <summary>
        /// Indicates the card phone command
        /// </summary>
        public Command<string> PhoneCommand { get; private set; }

        /// <summary>
        /// Indicates the card email command
        /// </summary>
        public Command<string> EmailCommand { get; private set; }

        /// <summary>
        /// Indicates the card website command
        /// </summary>
        public Command<string> WebsiteCommand { get; private set; }

        private void PhoneCommandHandler(string phone)
        {
            PhoneDialer.Open(phone);
        }

        /// <summary>
        /// Launches the email command to start a new email for the card with the specified email address
        /// </summary>
        /// <param name="email">
        /// The email address to send an email to
        /// </param>
        /// <returns>
        /// The task
        /// </returns>
        private async Task EmailCommandHandler(string email)
        {
            await Xamarin.Essentials.Email.ComposeAsync("", "", new string[] {email});
        }

        /// <summary>
        /// Opens the specified website in the browser
        /// </summary>
        /// <param name="website">
        /// The website address to open
        /// </param>
        /// <returns>
        /// The task
        /// </returns>
        private async Task WebsiteCommandHandler(string website)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(website))
                    return;

                if (!website.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !website.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    website = "http://" + website;

                await Xamarin.Essentials.Launcher.OpenAsync(new Uri(website));
            }
            catch (Exception e)
            {
                // A malformed address throws from the Uri constructor or launcher and is reported
                // here instead of escaping the command.
                await Application.Current.MainPage.DisplayAlert("Web Browser", "The link you requested (" + website + ") could not be opened." + Environment.NewLine + e.Message, "Close");
            }
        }

        /// <summary>
        /// Runs once per model; later activations return early so the collections are not filled
        /// twice.
        /// </summary>
        public override async Task Activated(object sender = null)
        {
            if (IsActivated)
                return;

            // The whole load runs on the main thread because it fills bound observable
            // collections.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    IsBusy = true;

                    // Without a firm id a fresh Guid is used, so firm-scoped contact and note
                    // queries return nothing rather than failing on null.
                    var firmId = Database.Current.FirmId ?? Guid.NewGuid();

                    // User-level "agent or higher" definition
                    UserIsAgentOrHigher = Database.Current.UserType?.IsAgentOrHigher() ?? false;

                    // Load the card from the database if none has been provided
                    if (Item == null)
                    {
                        if (CardId.HasValue)
                            Item = await Database.Current.GetCardAsync(CardId, IsUserCard);
                    }

                    // Load the groupings for the cards
                    var groupings = await Database.Current.Core.GetCardGroupingsAsync(Item.RowId);

                    // Load the contacts for the item
                    var contacts = await Database.Current.Core.GetContactsForListingAsync(Item.RowId, firmId);

                    // Load the notes for the item
                    var notes = await Database.Current.Core.GetNotesForCardAsync(Item.RowId, firmId);

                    // Load an unfiltered list of the firm's groups
                    var groups = await Database.Current.Core.FindUserCardGroupsAsync(new UserCardGroupSearchOptions(firmId)
                    {
                        IsActive = true
                    });

                    foreach (var contact in contacts)
                        Contacts.Add(contact);

                    // Notes are listed newest first by their current date.
                    foreach (var note in notes.OrderByDescending(n => n.CurrentDate()))
                        Notes.Add(note);

                    foreach (var group in groups)
                    {
                        var selectionItem = new CardGroupSelectorItem(group);
                        // A group starts checked when the card already has a grouping for it.
                        if (groupings.FirstOrDefault(ug => ug.GroupGuid == group.RowId) != null)
                            selectionItem.IsSelected = true;

                        // The handler is attached after the initial IsSelected is set, so
                        // pre-checking does not mark the editor modified.
                        selectionItem.PropertyChanged += UserCardGroupItem_PropertyChanged;
                        Groups.Add(selectionItem);
                    }

                    IsActivated = true;
                    // Reset last, because loading the collections and setting Item may have raised
                    // IsModified.
                    IsModified = false;
                }
                catch (Exception e)
                {
                    SetError(e);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Fires when a grouping item property has changed
        /// </summary>
        /// <param name="sender">
        /// The item that notified
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void UserCardGroupItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only checkbox toggles count as edits; other property changes on the item are
            // ignored.
            if (e.PropertyName == nameof(CardGroupSelectorItem.IsSelected))
                IsModified = true;
        }

        /// <summary>
        /// Refreshes the email and website collections and merges the directory ad information if applicable
        /// </summary>
        protected override void OnItemChanged()
        {
            // Earlier values are cleared first so switching to another card does not keep the
            // previous card's emails, websites or image.
            AdImageSource = null;
            Emails.Clear();
            Websites.Clear();

            base.OnItemChanged();

            if (Item == null)
                return;

            if (!string.IsNullOrWhiteSpace(Item.Email))
                Emails.Add(Item.Email);

            if (!string.IsNullOrWhiteSpace(Item.Website))
                Websites.Add(Item.Website);

            // Check for a directory - this is just used for ads
            if (Item is Directory dir)
            {
                // Load ad data from directory
                try
                {
                    if (dir.AdImage?.Image != null)
                        AdImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(dir.AdImage.Image));
                }
                catch { }

                // Merge directory ad information if this is a directory listing
                if (!string.IsNullOrWhiteSpace(dir.AdEmails))
                    foreach (var email in dir.AdEmails.Split('~'))
                        if (!Emails.Contains(email)) Emails.Add(email);

                if (!string.IsNullOrWhiteSpace(dir.AdWebsites))
                    foreach (var website in dir.AdWebsites.Split('~'))
                        if (!Websites.Contains(website)) Websites.Add(website);
            }

            // Every card, directory listing or not, shows its email and website actions.
            HasEmail = Emails.Count > 0;
            HasWebsite = Websites.Count > 0;

            // Filling the collections from the item is not a user edit.
            IsModified = false;
        }

        protected override async Task SaveItem()
        {
            try
            {
                // Nothing is written when no group checkbox changed, but base.SaveItem still runs
                // below.
                if (!IsModified)
                    return;

                // Ensure firm is set
                var ownerFirmGuid = Database.Current.User.FirmGuid;
                // Every new grouping needs an owner firm, so saving stops before any write when
                // the user has none.
                if (ownerFirmGuid == null)
                    throw new API.Exceptions.UserFirmNotSetException();

                // Save groupings
                var currentGroupings = await Database.Current.Core.GetCardGroupingsAsync(Item.RowId);

                foreach (var groupItem in Groups)
                {
                    var existing = currentGroupings.FirstOrDefault(g => g.GroupGuid == groupItem.Group.RowId);

                    // Create
                    if (groupItem.IsSelected)
                    {
                        // A checked group that already has a grouping needs no write, which avoids
                        // duplicate groupings.
                        if (existing == null)
                        {
                            var grouping = new UserCardGrouping()
                            {
                                CardGuid = Item.RowId,
                                GroupGuid = groupItem.Group.RowId,
                                OwnerFirmGuid = ownerFirmGuid.Value,
                                CreateUserId = Database.Current.UserId,
                                CreateDate = DateTimeOffset.Now,
                                IsUserCard = Item is UserCard
                            };

                            Database.Current.CoreCB.Save(grouping);
                        }
                    }

                    // Delete
                    else if (existing != null)
                        Database.Current.CoreCB.Delete((UserCardGrouping)existing);
                }

            }
            catch (Exception e)
            {
                // On failure the error is shown, and base.SaveItem still runs afterwards.
                await new DorvaLix.Xamarin.Forms.Model.MessageDisplay().DisplayError(e);
            }

            await base.SaveItem();
        }
    }
}
