/*
 * Runs an e-book search for the given options and shows the matching listings a page at a time.
 * Once the database is open, initialization builds the search document (or resets it on a later
 * run), logs the search, fetches listings and splits them into two ordered sequences: qualifying
 * ads and the other visible listings. LoadItems treats the two sequences as one list, ads first,
 * and uses Items.Count as the read position. The commands go back to the search page, cancel the
 * document's work, or switch every loaded wrapper in or out of multi-select.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.Data.Tracking;
using Elravan.API.EBook;
using Elravan.Couchbase;
using Elravan.Document;
using Elravan.Mobile.Document;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
    public class EBookResultsListModel : CollectionViewModelBase<ListingWrapper>
    {
        /// <summary>
        /// Set true whenever a search ends with no results or with an error, which enables
        /// SearchAgainCommand.
        /// </summary>
        private bool _canSearchAgain;
        /// <summary>
        /// Created on the first initialization and reset on later ones, so the search log id from
        /// the first run stays with it.
        /// </summary>
        protected Elravan.Document.Document _doc;
        private bool _inSelectMultiple;
        /// <summary>
        /// Key for an "Advertisers" city made up in the document's city cache, so that every ad
        /// wrapper shares one city.
        /// </summary>
        private readonly Guid _adCityGuid = Guid.Empty;
        /// <summary>
        /// Deferred LINQ queries over the fetched listings; each page enumerates them again with
        /// Skip and Take.
        /// </summary>
        private IEnumerable<IDirectory> _ads;
        private IEnumerable<IDirectory> _otherListings;
        /// <summary>
        /// Number of ads, which is the boundary in Items between ad wrappers and other wrappers.
        /// </summary>
        private int _adCount;

        public EBookResultsListModel(DocumentSearchOptions options, bool loadOnDemandEnabled)
            : base(Database.Current.EBookCB)
        {
            Options = options;
            LoadOnDemandEnabled = loadOnDemandEnabled;
            PageSize = 10;
            Items = new ObservableCollectionExtended<ListingWrapper>();

            // The can-execute check reads CanSearchAgain, and that property's setter raises
            // ChangeCanExecute so the button state follows it.
            SearchAgainCommand = new Command(async () => await FrameModel.Current.Navigation.PopAsync(), () => CanSearchAgain);
            CancelAndSearchAgainCommand = new Command(async () => await CancelAndSearchAgainCommandHandler());
            // The toggle runs off the UI thread, and the handler posts the wrapper updates back to
            // the main thread.
            ToggleSelectMultipleCommand = new Command(async () => await Task.Run(ToggleSelectMultipleCommandHandler));
        }

        public DocumentSearchOptions Options { get; }
        private bool LoadOnDemandEnabled { get; }

        public bool CanSearchAgain { get => _canSearchAgain; set { SetProperty(ref _canSearchAgain, value); SearchAgainCommand.ChangeCanExecute(); } }

        public Command SearchAgainCommand { get; }

        public Command CancelAndSearchAgainCommand { get; }
        private async Task CancelAndSearchAgainCommandHandler()
        {
            _doc.Cancellation.Cancel();
            await FrameModel.Current.Navigation.PopAsync();
        }

        public Command ToggleSelectMultipleCommand { get; }
        private void ToggleSelectMultipleCommandHandler()
        {
            _inSelectMultiple = !_inSelectMultiple;
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach (ListingWrapper l in Items)
                    l.ChangeOption(_inSelectMultiple ? ListingWrapperOptions.MultiSelect : ListingWrapperOptions.Default);
            });
        }

        public override async Task Activated(object sender = null)
        {
            // IsActivated is set only after a successful load, so after an empty or failed search
            // a later activation goes through the base path again.
            if (IsActivated) return;
            await base.Activated(sender);
        }

        protected async override Task DoInitNowThatDatabaseIsOpen()
        {
            try
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => ShowBusyIndicator = true);
                // Keeps the screen awake while the search runs; the finally block turns this off
                // on every path.
                DeviceDisplay.KeepScreenOn = true;
                await base.DoInitNowThatDatabaseIsOpen();

                Title = Elravan.Document.Document.BookTitle(Database.CurrentVolume);

                IList<IDirectory> possibles;

                if (_doc == null)
                {
                    _doc = new Elravan.Document.Document(Database.Current.EBookCB, new Setup(Options.Format), new ElementFactory(), null)
                    {
                        DatabaseUser = Database.Current.Core,
                        User = Database.Current.User
                    };
                    _doc.Options.Volume = Database.CurrentVolume;
                    _doc.Options.StartingPageNumber = 1;
                    _doc.Options.UseLongHeaderTitles = !Settings.IsPhone;
                    _doc.Options.NoNumbering = true;
                    _doc.Options.AdFilePath = Settings.EBookPath;
                    // The query text reads the document's database, so it is built once the document is.
                    string q = null;
                    if (Options != null)
                        q = await Options?.GetQueryStringAsync(_doc, true);
                    // Records the search as a success; failures and actions later refer to this
                    // entry id.
                    _doc.SearchLogEntryId = Database.Current.Log.LogSuccess(LogAreas.eBook, q, LogSubAreas.Search_Find, null, null, typeof(DocumentSearchOptions), Options);
                }
                else
                    _doc.Reset();

                possibles = await Database.Current.EBookCB.GetDocumentListingsAsync(Options, _doc);

                // For an empty result the failure is logged against the search entry and the
                // message is shown in place of the list.
                if (possibles.Count == 0)
                {
                    Database.Current.Log.LogFailure(Elravan.API.Data.Tracking.LogAreas.eBook, "Nothing found.", null, LogSubAreas.NotSet, _doc.SearchLogEntryId);
                    this.BusyMessage = "Nothing found.";
                    CanSearchAgain = true;
                    return;
                }


                // Ads must have an ad of width Two or Three and must not be filler; they are
                // ordered widest first, then tallest first.
                _ads = possibles.Where(l => l.HasAd() && (l.AdWidth == AdWidths.Two || l.AdWidth == AdWidths.Three) && !l.IsFiller())
                                .OrderByDescending(l => (int)l.AdWidth)
                                .ThenByDescending(l => l.AdHeight);

                _adCount = _ads.Count();


                // A listing that meets both filters appears once in each sequence.
                _otherListings = possibles.Where(l => l.IsVisibleInBook() && !l.IsFiller()).OrderBy(l => l.SortName);


                // With load-on-demand off, the first call loads every listing.
                await LoadItems(!LoadOnDemandEnabled);
                IsActivated = true;
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => ShowBusyIndicator = false);
            }
            catch (SearchOptionsException exO)
            {
                Database.Current.Log.LogFailure(LogAreas.eBook, "Options Error", exO, LogSubAreas.Search_Find, _doc?.SearchLogEntryId);
                CanSearchAgain = true;
                base.SetError(exO, false);
            }
            catch (Exception exD)
            {
                Database.Current.Log.LogFailure(LogAreas.eBook, "Data error", exD, LogSubAreas.Search_Find, _doc?.SearchLogEntryId);
                CanSearchAgain = true;
                base.SetError(exD, false);
            }
            finally
            {
                DeviceDisplay.KeepScreenOn = false;
            }

            await Task.CompletedTask;
        }

        protected async override Task LoadMore()
        {
            // Both sequences are null until initialization has run, so a scroll before then loads
            // nothing.
            if (_ads == null && _otherListings == null) return;
            await LoadItems(false);
        }

        private async Task LoadItems(bool loadAll)
        {
            // A load that is already running makes this call return without adding anything.
            if (base.IsBusy) return;

            // Items is changed on the main thread because the UI observes it.
            await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var itemsToTake = loadAll ? int.MaxValue : PageSize;
                var itemsAdded = 0;

                //Load Ads
                if (Items.Count < _adCount)
                {
                    base.IsBusy = true;
                    // While Items.Count is below _adCount, every loaded item is an ad, so
                    // Skip(Items.Count) resumes the ad list.
                    foreach (var l in _ads.Skip(Items.Count).Take(itemsToTake))
                    {
                        if (!_doc.Cache.Cities.TryGetValue(_adCityGuid, out var c))
                        {
                            var testCity = new Couchbase.Data.City()
                            {
                                RowId = _adCityGuid,
                                Name = "Advertisers",
                            };
                            c = testCity;

                            _doc.Cache.Cities.Add(_adCityGuid, c);
                        }

                        Items.Add(new ListingWrapper(l, true, _doc, _doc.Cache.Cities[_adCityGuid]));
                        itemsAdded++;
                    }
                }

                if (itemsAdded < itemsToTake)
                {
                    base.IsBusy = true;
                    // Items.Count minus _adCount is the number of other listings already loaded.
                    // With 3 ads and a page size of 10, the first page adds 3 ads and 7 others;
                    // the second page skips 7 and takes 10.
                    foreach (var l in _otherListings.Skip(Items.Count - _adCount).Take(itemsToTake - itemsAdded))
                    {
                        var city = await _doc.Cache.Cities.GetAsync(l.CityGuid);
                        Items.Add(new ListingWrapper(l, false, _doc, city));
                        itemsAdded++;
                    }
                }

                base.IsBusy = false;
                // More is reported only when the page filled completely. A page that ends exactly
                // on the last listing still reports more, and the next call adds nothing and
                // clears the flag.
                base.HasMoreItems = itemsAdded >= itemsToTake;
            });
        }

        public async Task DisplayActions(ListingWrapper wrapper)
        {
            if (wrapper.Listing != null)
                await ElementInteraction.DisplayActions(wrapper.Listing, wrapper.GetActionLogId(), wrapper);
        }

        public async Task DisplayCityActions(Guid? cityId)
        {
            // A null or empty id does nothing, which also leaves out the "Advertisers" city key.
            if (cityId == null || cityId == Guid.Empty)
                return;

            await ElementInteraction.DisplayActions(await _doc.Cache.Cities.GetAsync(cityId), _doc.SearchLogEntryId);
        }
    }
}
