/*
 * A bindable row model that wraps either a directory listing or a city for display in a results
 * list. Tapping shows the full action sheet through ElementInteraction. ActionCommand runs one
 * given action, and MoreCommand offers the secondary-priority actions. All three share one lazily
 * logged search entry, whose parent is the document's search log entry, so every action on a row
 * is logged beneath the same tap. IsSelected is set while a handler runs and cleared in finally.
 * Option controls whether tapping is allowed, and supplying a city locks it to NotSelectable.
 */
using System;
using System.Linq;
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.Data.Tracking;
using Elravan.Document.Interaction;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;
using Database = Elravan.Couchbase.Database;

namespace Elravan.Mobile.ViewModel.Private.BookHelpers
{
    public class ListingWrapper : BindableCore
    {
        /// <summary>
        /// Stays null until the first tap or action logs an entry. Later actions reuse that id.
        /// </summary>
        private Guid? _actionLogEntryId;
        private ListingWrapperOptions _option;
        public ListingWrapper(IDirectory listing, bool isAdOnly, Elravan.Document.Document document, ICity city = null)
        {
            Listing = listing;
            IsAdOnly = isAdOnly;
            Document = document;
            ActionCommand = new Command<ActionItem>(async item => await ActionCommandHandler(item));
            // Tapping is enabled only while Option is Default.
            TappedCommand = new Command(async () => await TappedCommandHandler(), () => Option == ListingWrapperOptions.Default);
            MoreCommand = new Command(async () => await MoreCommandHandler());
            // Option is assigned after the commands exist because its setter calls
            // TappedCommand.ChangeCanExecute. A wrapper built with a city therefore starts
            // non-tappable.
            if (city != null)
            {
                City = city;
                Option = ListingWrapperOptions.NotSelectable;
            }
        }
        public IDirectory Listing { get; }
        public ICity City { get; }
        public Elravan.Document.Document Document { get; }
        public bool IsAdOnly { get; }
        public ListingWrapperOptions Option
        {
            get => _option;
            set
            {
                SetProperty(ref _option, value);
                // Re-querying CanExecute lets bound views enable or disable the tap as the option
                // changes.
                TappedCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// The width is always at least one column. No listing or an AdWidth of 0 gives 1, and an
        /// AdWidth of 3 gives 3.
        /// </summary>
        public int Columns => Math.Max(1, Listing == null ? 0 : (int)Listing.AdWidth);
        /// <summary>
        /// Without a listing, each read of this property produces a new random id.
        /// </summary>
        public Guid DataItemId => Listing?.RowId ?? Guid.NewGuid();
        public string ItemName => Listing?.ToString() ?? City?.ToString();
        public string GroupName => City?.Name;
        public Command TappedCommand { get; }
        private async Task TappedCommandHandler()
        {
            try
            {
                IsSelected = true;
                if (!_actionLogEntryId.HasValue)
                {
                    // The tap path reads Listing, its RowId and Document directly. A missing one
                    // throws into the catch below and is shown as an alert.
                    _actionLogEntryId = Database.Current.Log.LogSuccess(LogAreas.Search, Listing.ToString(), LogSubAreas.Search_ItemTapped, Document.SearchLogEntryId, Listing.RowId);
                }
                await ElementInteraction.DisplayActions(Listing, _actionLogEntryId.Value, this);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", ex.Message, "Close");
            }
            finally
            {
                IsSelected = false;
            }
        }
        public Command<ActionItem> ActionCommand { get; }
        private async Task ActionCommandHandler(ActionItem item)
        {
            try
            {
                IsSelected = true;
                // Called for its side effect of filling _actionLogEntryId before it is passed on
                // as the parent entry.
                GetActionLogId();
                await ElementInteraction.DoAction(item, _actionLogEntryId, this);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", ex.Message, "Close");
            }
            finally
            {
                IsSelected = false;
            }
        }
        /// <summary>
        /// Unlike the tap path, this uses ItemName and DataItemId, so it also logs for wrappers
        /// that hold only a city.
        /// </summary>
        public Guid GetActionLogId()
        {
            if (!_actionLogEntryId.HasValue)
            {
                _actionLogEntryId = Database.Current.Log.LogSuccess(LogAreas.Search, ItemName, LogSubAreas.Search_ItemTapped, Document.SearchLogEntryId, DataItemId);
            }
            return _actionLogEntryId.Value;
        }
        public Command MoreCommand { get; }
        private async Task MoreCommandHandler()
        {
            try
            {
                var actions = await GetActionsAsync();
                // A null list or one with no secondary actions ends quietly, as does an empty
                // secondary filter below.
                if (actions == null || !actions.HasSecondary)
                    return;
                var secondaryItems = actions.Actions(ActionPriorities.Secondary).ToArray();
                if (secondaryItems.Length == 0)
                    return;
                var names = new string[secondaryItems.Length];
                for (int i = 0; i < secondaryItems.Length; i++)
                {
                    names[i] = secondaryItems[i].ActionName;
                }
                var name = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("More", "Cancel", null, names);
                if (name == null)
                    return;
                // The chosen name maps back to its item by position, so duplicate names resolve to
                // the first. "Cancel" or a dismissal finds no index unless an action carries that
                // name.
                int index = names.IndexOf(name);
                if (index == -1)
                    return;
                await ActionCommandHandler(secondaryItems[index]);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", ex.Message, "Close");
            }
        }
        /// <summary>
        /// A listing takes precedence over the city. With neither set, the result is null.
        /// </summary>
        public async Task<ActionItemList> GetActionsAsync()
        {
            ActionItemList actions = null;
            if (Listing != null)
            {
                actions = await Listing.GetActionsAsync(Listing.City, Database.Current.User, Database.Current.Core);
            }
            else if (City != null)
            {
                actions = await City.GetActionsAsync(Database.Current.User, Database.Current.Core);
            }
            return actions;
        }
        public void ChangeOption(ListingWrapperOptions newOption)
        {
            // NotSelectable is permanent. Once set, later requests to change the option are
            // ignored.
            if (Option == ListingWrapperOptions.NotSelectable)
                return;
            Option = newOption;
        }
    }
}
