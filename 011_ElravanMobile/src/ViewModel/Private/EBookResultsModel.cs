using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLix.CMS.API;
using DorvaLix.Xamarin.Forms.Behaviors;
using Elravan.API.Data;
using Elravan.API.Data.Tracking;
using Elravan.API.EBook;
using Elravan.Couchbase;
using Elravan.Document;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
    /// <summary>
    /// View model that builds a paged document from a directory search, logs the search, and drives
    /// paging, zoom and the jump-to-page list once loading completes.
    /// </summary>
    public class EBookResultsModel : GenericViewModelBase
    {
        #region Constructors
        public EBookResultsModel(DocumentSearchOptions options, bool autoRender = true, bool isFromMyAds = false)
        {
            _options = options;
            AutoRender = autoRender;
            IsFromMyAds = isFromMyAds;
            // Going back is blocked until CanSearchAgain is set, which happens only when nothing
            // is found or activation fails.
            SearchAgainCommand = new Command(async () => await FrameModel.Current.Navigation.PopAsync(),
                                             () => CanSearchAgain);
            CancelAndSearchAgainCommand = new Command(async () => await CancelAndSearchAgainCommandHandler());
            DisplayPagesCommand = new Command(DisplayPagesCommandHandler, () => HasPages);
            DisplayPageCommand = new Command<int>((index) => PageIndex = index);
            // Next is enabled only while a later page exists, so with one page or no document both
            // paging commands stay disabled.
            NextPageCommand = new Command(() =>  NextPreviousPageCommandHandler(true),
                                          () => _doc != null && PageIndex < _doc.Pages.Count - 1);
            PreviousPageCommand = new Command(() => NextPreviousPageCommandHandler(false),
                                              () => _doc != null && PageIndex > 0);
            ToggleViewAllCommand = new Command(async () => await ToggleViewAll(), () => CanToggleAll);
            // HasPages needs more than one page and no busy state, so zoom stays disabled on
            // single-page results and while loading.
            ZoomInCommand = new Command(() => ZoomCommandHandler(true), () => HasPages && Zoom < MaxZoom);
            ZoomOutCommand = new Command(() => ZoomCommandHandler(false), () => HasPages && Zoom > MinZoom);

            ShowBusyIndicator = true;
            CanRetry = false;
            ShowAll = false;
        }
        #endregion

        #region Private Members
        private readonly DocumentSearchOptions _options;
        #endregion

        private bool AutoRender { get; }

        private bool IsFromMyAds { get; }

        #region Protected Members
        /// <summary>
        /// The document created to manage what will be rendered.
        /// </summary>
        protected Elravan.Document.Document _doc;
        #endregion

        #region Properties
        public Elravan.Document.Document Document => _doc;

        private bool _canSearchAgain;
        public bool CanSearchAgain
        {
            get => _canSearchAgain;
            set
            {
                SetProperty(ref _canSearchAgain, value);
                SearchAgainCommand.ChangeCanExecute();
            }
        }

        private const float MinZoom = 1;
        private const float MaxZoom = 5;
        /// <summary>
        /// A single-page document counts as having no pages here, so the jump list and zoom do not
        /// apply to it.
        /// </summary>
        private bool HasPages => !IsBusy && _doc != null && _doc.Pages.Count > 1;

        /// <summary>
        /// The number of pages in the document.
        /// </summary>
        public int PageCount => _doc?.Pages.Count ?? 0;

        /// <summary>
        /// Starts at -1 so DisplayPage does nothing until activation sets index 0 after the
        /// document is fully loaded.
        /// </summary>
        private int _pageIndex = -1;

        /// <summary>
        /// The index of the current page being displayed.
        /// </summary>
        public int PageIndex
        {
            get => _pageIndex;
            set
            {
                // DisplayPage runs even when the value is unchanged, so setting the same index
                // still refreshes title, commands and PageChanged.
                SetProperty(ref _pageIndex, value);
                DisplayPage();
            }
        }

        private float _zoom = MinZoom;
        /// <summary>
        /// The zoom level being displayed.
        /// </summary>
        public float Zoom
        {
            get => _zoom;
            set
            {
                // Both zoom commands depend on Zoom against its bounds, so each change must
                // re-evaluate them.
                SetProperty(ref _zoom, value);
                ZoomInCommand.ChangeCanExecute();
                ZoomOutCommand.ChangeCanExecute();
            }
        }

        private bool _showAll;
        /// <summary>
        /// Whether or not only the portion of the opened document with results is visible.
        /// </summary>
        public bool ShowAll
        {
            get => _showAll;
            set
            {
                SetProperty(ref _showAll, value);
                Icon = _showAll ? "\uF0AA" : "\uF0AB";
            }
        }
        /// <summary>
        /// Command executed to toggle showing all the pages of the document, or just limited pages.
        /// </summary>
        public Command ToggleViewAllCommand { get; }
        private bool _canToggleAll;
        /// <summary>
        /// Whether or not we can toggle the view all setting.
        /// </summary>
        public bool CanToggleAll
        {
            get => _canToggleAll;
            set
            {
                SetProperty(ref _canToggleAll, value);
                ToggleViewAllCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// The current page being displayed.
        /// </summary>
        public Mobile.Document.Page CurrentPage => PageIndex >= 0 && PageIndex < Document.Pages.Count ?
                                                   Document.Pages[PageIndex] as Mobile.Document.Page : null;
        #endregion

        #region Commands

        /// <summary>
        /// Command executed to search again (goes back).
        /// </summary>
        public Command SearchAgainCommand { get; }
        /// <summary>
        /// Command executed to cancel loading and search again.
        /// </summary>
        public Command CancelAndSearchAgainCommand {get;}

        /// <summary>
        /// Command executed to list out and navigate to the available pages.
        /// </summary>
        public Command DisplayPagesCommand { get; }

        /// <summary>
        /// Command executed to navigate to a specific page.
        /// </summary>
        public Command<int> DisplayPageCommand { get; }

        /// <summary>
        /// Command executed to navigate to the next page.
        /// </summary>
        public Command NextPageCommand { get; }

        /// <summary>
        /// Command executed to navigate to the previous page.
        /// </summary>
        public Command PreviousPageCommand { get; }

        /// <summary>
        /// Command executed to increase the zoom in the document view area.
        /// </summary>
        public Command ZoomInCommand { get; }

        /// <summary>
        /// Command executed to decrease the zoom in the document view area.
        /// </summary>
        public Command ZoomOutCommand { get; }

        private void NextPreviousPageCommandHandler(bool next)
        {
            // Steps one page and ignores moves past either end, e.g. index 0 going back stays at
            // 0.
            var pageCheck = PageIndex + (next ? 1 : -1);
            if (pageCheck < 0) return;
            if (pageCheck >= PageCount) return;

            PageIndex = pageCheck;
        }

        private void DisplayPagesCommandHandler()
        {
            // A null document or one with no pages shows no action sheet.
            if (_doc == null || _doc.Pages.Count == 0) return;

            // The list order matches page order, so the index of the chosen title is the page
            // index.
            var listPages = new List<string>(_doc.Pages.Count);
            for (var i = 0; i < _doc.Pages.Count; i++)
            {
                listPages.Add(GetPageTitle(i));
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Jump To Page", "Close", null,
                    listPages.ToArray());
                // Cancel or a title not in the list gives -1 and leaves the page unchanged;
                // duplicate titles resolve to the first match.
                var selIndex = listPages.IndexOf(action);
                if (selIndex >= 0)
                    PageIndex = selIndex;
            });
        }

        private void DisplayPage()
        {
            // Skips the initial -1 index and empty documents, which also keeps GetPageTitle off an
            // empty page list.
            if (PageCount == 0 || PageIndex < 0)
                return;
            
            try
            {
                // The try only covers queuing the work; an exception thrown inside the queued
                // action is not caught here.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    switch (Device.Idiom)
                    {
                        case TargetIdiom.Desktop:
                        case TargetIdiom.Tablet:
                        case TargetIdiom.TV:
                            // need to set this manually on these platforms
                            Title = GetPageTitle(PageIndex);
                            break;
                    }

                    NextPageCommand.ChangeCanExecute();
                    PreviousPageCommand.ChangeCanExecute();
                    DisplayPageCommand.ChangeCanExecute();
                    DisplayPagesCommand.ChangeCanExecute();
                    PageChanged?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception err)
            {
                ShowBusyIndicator = true;
                SetError(err);
            }
        }

        /// <summary>
        /// Returns the title to use for the specified page index.
        /// </summary>
        /// <param name="index">The index of the page in the document.</param>
        /// <returns>The title for the page.</returns>
        public string GetPageTitle(int index)
        {
            // Out-of-range indexes give an empty title instead of throwing, but _doc must not be
            // null.
            if (index < 0 || index >= _doc.Pages.Count) return "";
            _doc.Pages[index].GetPageTitleAndLabel(out var title, out var name);
            // possible us not to have it instead of having the generic attachment label
            if (!string.IsNullOrWhiteSpace(title)) return $"{name} ({title})";
            return name;
        }

        /// <summary>
        /// Command executed to cancel and go back to search.
        /// </summary>
        /// <returns>Task for the command that was executed.</returns>
        private async Task CancelAndSearchAgainCommandHandler()
        {
            // Cancels first so the running populate or generate stops and Activated returns early
            // after its cancellation check.
            _doc?.Cancellation.Cancel();
            await FrameModel.Current.Navigation.PopAsync();
        }

        #endregion

        #region Overriden Methods
        public override async Task Activated(object sender = null)
        {
            // Loading runs only on the first activation or when ToggleViewAll clears IsActivated;
            // otherwise the current page is just redisplayed.
            if (!IsActivated)
            {
                try
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ShowBusyIndicator = true;
                        // Keeps the screen awake during a long load; the finally block turns it
                        // off on every exit path.
                        DeviceDisplay.KeepScreenOn = true;
                    });

                    await Database.Current.UpdateLastActivityDate();

                    // The document is built and the search logged only once; later activations
                    // reset and repopulate the same document.
                    if (_doc == null)
                    {
                        _doc = new Elravan.Document.Document(Database.Current.EBookCB,
                                                     new Mobile.Document.Setup(_options?.Format ?? BookFormats.Print),
                                                     new Mobile.Document.ElementFactory(), null)
                        {
                            DatabaseUser = Database.Current.Core,
                            User = Database.Current.User,
                            Options =
                            {
                                Volume = Database.CurrentVolume,
                                StartingPageNumber = 1,
                                UseLongHeaderTitles = !Settings.IsPhone,
                                AdFilePath = Settings.EBookPath,
                                IncludeFillerAds = !IsFromMyAds,
                                TruncateWebsites = true
                            }
                        };
                        _doc.Renderer = new Mobile.Document.Renderer(_doc);

                        switch (_options?.GroupCode)
                        {
                            case DirectoryGroupCodes.CommunityLeaders:
                            case DirectoryGroupCodes.Events:
                            case DirectoryGroupCodes.Government:
                            case DirectoryGroupCodes.LDS:
                            case DirectoryGroupCodes.Lifestyle:
                            case DirectoryGroupCodes.Media:
                            case DirectoryGroupCodes.Military:
                            case DirectoryGroupCodes.Other:
                            case DirectoryGroupCodes.Schools:
                            case DirectoryGroupCodes.Youth:
                                // These groups get page numbers in their titles; other group codes
                                // and a null options object keep the default.
                                _doc.Options.IncludePageNumbersInTitles = true;
                                break;
                        }

                        string searchQuery = null;
                        // An explicit listing selection is logged under a fixed label instead of a
                        // generated query string.
                        if (_options?.Listings.Count > 0)
                        {
                            searchQuery = "Specific Listings";
                        }
                        else if (_options != null)
                        {
                            searchQuery = await _options.GetQueryStringAsync(_doc, true);
                        }

                        // The log entry id is stored so later "Nothing found." and error entries
                        // attach to this search.
                        _doc.SearchLogEntryId = Database.Current.Log.LogSuccess(LogAreas.eBook, searchQuery,
                            LogSubAreas.Search_Find, null, null, typeof(DocumentSearchOptions), _options);
                    }
                    else
                    {
                        _doc.Reset();
                    }

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Title = _options?.HandSetName ?? Elravan.Document.Document.BookTitle(Database.CurrentVolume);
                    });
                    
                    var anythingFound = await PopulateDocument();

                    // check for cancellation
                    if (_doc.Cancellation.IsCancellationRequested) return;

                    // Logged as a failure against the search entry, with no error attached, so it
                    // is not mistaken for a data error.
                    if (!anythingFound)
                    {
                        // first just log this so we don't get it confused with an actual search error
                        Database.Current.Log.LogFailure(LogAreas.eBook, "Nothing found.", null,
                            default(LogSubAreas), _doc.SearchLogEntryId);

                        // NOTE: I used to not allow an additional search here, but figured with
                        // the new changes, it would be wise to allow it, especially when searching
                        // for stations, for example, since there is the possibility of being out of range, etc.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            BusyMessage = "Nothing found.";
                            CanSearchAgain = true;
                        });
                        return;
                    }

                    if (AutoRender)
                    {
                        // Rendering runs off the UI thread; the token only stops the task from
                        // starting if it is already cancelled.
                        await Task.Run(async () => await _doc.Generate(), _doc.Cancellation.Token);
                    }

                    // Queued after generation so paging and zoom become available only once the
                    // document is complete.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // don't do these until fully loaded
                        IsBusy = false;
                        IsActivated = true;
                        ShowBusyIndicator = false;
                        Zoom = MinZoom;

                        // Setting index 0 triggers DisplayPage and the first PageChanged.
                        PageIndex = 0;
                    });
                }
                catch (SearchOptionsException err)
                {
                    Database.Current.Log.LogFailure(LogAreas.eBook, "Options Error", err, LogSubAreas.Search_Find, _doc?.SearchLogEntryId);
                    MainThread.BeginInvokeOnMainThread(() => CanSearchAgain = true);
                    SetError(err);
                }
                catch (Exception err)
                {
                    Database.Current.Log.LogFailure(LogAreas.eBook, "Data error", err, LogSubAreas.Search_Find, _doc?.SearchLogEntryId);
                    MainThread.BeginInvokeOnMainThread(() => CanSearchAgain = true);
                    SetError(err);
                }
                finally
                {
                    MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = false);
                }
            }
            else
            {
                // this is our internal loop calling this manually
                DisplayPage();
            }
        }

        public override async Task Deactivated()
        {
            await base.Deactivated();
            Deactivating?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Events
        public event EventHandler PageChanged;
        /// <summary>
        /// Triggered when the page is about to deactivated.
        /// </summary>
        public event EventHandler Deactivating;
        #endregion

        #region Protected Methods

        /// <summary>
        /// Populates the document.
        /// </summary>
        /// <returns>Whether anything was found.</returns>
        protected virtual async Task<bool> PopulateDocument()
        {
            // _options is dereferenced without a null check here, unlike in Activated.
            if (_options.Listings.Count > 0)
            {
                await _doc.AddListingsAsync(_options.Listings);
                return true;
            }

            // Updates the busy message on the UI thread while the search runs, with no wait for
            // it.
            MainThread.BeginInvokeOnMainThread(async () => 
                BusyMessage = await _options.GetQueryStringAsync(_doc));

            // Returns the search result so Activated can tell an empty search apart from an error.
            return await _doc.Database.PopulateDocumentFromSearchAsync(_options, _doc);
        }

        #endregion

        private async Task ToggleViewAll()
        {
            try
            {
                // Clearing IsActivated makes Activated reload instead of just redisplaying the
                // page; finally restores it even if loading throws.
                IsActivated = false;
                ShowAll = !ShowAll;
                await Activated();
            }
            finally
            {
                IsActivated = true;
            }
        }

        private void ZoomCommandHandler(bool zoomIn)
        {
            // Steps by one between 1 and 5, e.g. 4.5 zooms in to 5, not 5.5.
            if (zoomIn && Zoom < MaxZoom)
                Zoom = System.Math.Min(Zoom+1, MaxZoom);
            else if (Zoom > MinZoom)
                Zoom = System.Math.Max(Zoom - 1, MinZoom);
        }
    }
}
