/*
 * Keeps a paged list of invoice headers in step with its search filters and with database changes.
 * The constructor scopes the search options to the current firm and user with a page size of 15,
 * and subscribes to their changes. Initialization sets the admin flag and loads the first page.
 * GetItems runs on the main thread, fills the user picker on its first run, and appends one page
 * per call while advancing PageIndex. DocumentChanged removes, replaces or adds a single header by
 * the row id found in the changed document's id. IsActivated is shared state: it stays false until
 * a load succeeds, and until then filter changes do not reload and the user list is built again on
 * each load.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Elravan.API.Data.Accounting;
using Elravan.API.Search;
using Elravan.API.Search.Result;
using Elravan.Couchbase;
using Elravan.API.Data.User;
using Elravan.Mobile.View.Private.Accounting;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class InvoicesModel : CollectionViewModelBase<IHeaderBase>
    {

        public InvoicesModel() : base(Database.Current.CoreCB, new[] { "Header" })
        {
            Title = Properties.Resources.Invoices_Title;
            Items = new ObservableCollectionExtended<IHeaderBase>();
            Options = new InvoiceSearchOptions
            {
                FirmGuid = Database.Current.FirmId ?? Guid.NewGuid() ,
                FilterUserId = Database.Current.UserId,
                PageSize = 15
            };
            // The handler ignores changes until a first load has set IsActivated.
            Options.PropertyChanged += Options_PropertyChanged;
 
            // Can-execute reads IsAdmin, so the button state only changes after
            // DoInitNowThatDatabaseIsOpen calls ChangeCanExecute.
            SettingsCommand = new Command(async () => await ShowSettings() , () => IsAdmin);
            ShowHideFilterCommand = new Command(() => { IsFilterShown = !IsFilterShown; });

            ProductsCommand = new Command(async() => await FrameModel.Current.Navigation.PushAsync(new Products()));
        }

      

        private void Options_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This lets GetItems set SelectedUser, and with it FilterUserId, during the first load
            // without starting a second reload.
            if (!IsActivated)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case nameof(InvoiceSearchOptions.FilterUserId):
                case nameof(InvoiceSearchOptions.SearchText):
                case nameof(InvoiceSearchOptions.Status):
                case nameof(InvoiceSearchOptions.InvoiceType):

                    // Only these four filters reload the list from page 0. PageIndex, which
                    // GetItems changes itself, is not listed, so paging does not trigger a reload.
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () => { await GetItems(true); });
                    break;
            }


        
        }
        private bool _isFilterShown = true;
        public bool IsFilterShown
        {
            get
            {
                return _isFilterShown;
            }
            set
            {
                SetProperty(ref _isFilterShown, value);
            }
        }

      
        public InvoiceActionsModel Actions { get; } = new InvoiceActionsModel();

        public InvoiceSearchOptions Options { get; }

        private bool _isAdmin;
        public bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
            private set
            {
                SetProperty(ref _isAdmin, value);
            }
        }
        public ObservableCollectionExtended<UserResult> Users { get; } = new ObservableCollectionExtended<UserResult>() ;

        private UserResult _selectedUser;
        [Display(Name = "User"), Picker(false, "FullName")]
        public UserResult SelectedUser
        {
            get
            {
                return _selectedUser;
            }
            set
            {
                SetProperty(ref _selectedUser, value);
                var userId = _selectedUser?.RowId;
                // The "(all)" entry has RowId Guid.Empty, so picking it clears the user filter;
                // for example, choosing "(all)" sets FilterUserId to null.
                if (userId == default(Guid))
                {
                    userId = null;
                }
                Options.FilterUserId = userId;

            }
        }

        public Command ShowHideFilterCommand { get; }

        public Command SettingsCommand { get; }

        public Command ProductsCommand { get; }

        protected async override Task DoInitNowThatDatabaseIsOpen()
        {
            // Initialization runs once; once a load has succeeded, later calls return here.
            if (IsActivated)
            {
                return;
            }
            IsAdmin = Database.Current.User.IsCompanyAdmin();
            // Re-evaluates SettingsCommand's can-execute now that IsAdmin is known.
            SettingsCommand.ChangeCanExecute();
            await base.DoInitNowThatDatabaseIsOpen();

            await GetItems( true);
        }


        protected async override Task GetItems(bool clearAll = true, bool insertNotAppend = false)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {

                    // While not yet activated, the user picker list is built: "(all)" first, then
                    // the firm's users. The entry matching the current FilterUserId is selected,
                    // and SelectedUser is null when none matches.
                    if (!IsActivated)
                    {
                        Users.Add(new UserResult(null) { RowId = Guid.Empty, FullName = "(all)" });
                        foreach (var u in (await Database.Current.Core.GetUsersInCompanyAsync(Options.FirmGuid)))
                        {
                            Users.Add(new UserResult(u));
                        }
                        SelectedUser = Users.FirstOrDefault(u => u.RowId == Options.FilterUserId);
                    }

                    IsBusy = true;
                    // A fresh load empties the list and restarts at page 0; otherwise the next
                    // page is appended.
                    if (clearAll)
                    {
                        Items.Clear();
                        Options.PageIndex = 0;
                    }
                    var i = 0;
                    foreach (var h in await Database.Current.Core.FindInvoicesAsync(Options))
                    {
                        Items.Add(h);
                        i++;
                    }
                    HasItems = Items.Count > 0;
                    var options = Options;
                    // Advances the page so the following call fetches the next page.
                    options.PageIndex = options.PageIndex + 1;
                    // A full page suggests more rows exist: 15 results with PageSize 15 gives
                    // true, 9 gives false.
                    HasMoreItems = i >= Options.PageSize;
                    IsBusy = false;
                    IsActivated = true;

                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    SetError(ex , false);
                }
            });
        }

        protected override void DocumentChanged(string documentId)
        {
            // The document id is split on '~' and its second part must parse as a Guid, or
            // Guid.Parse throws.
            var parts = documentId.Split('~');
            var rowId = Guid.Parse(parts[1]);
            // The document is read off the main thread; the list is searched and updated on it.
            var headerInDb = Database.Current.CoreCB.Get<Elravan.Couchbase.Accounting.Header>( documentId );
            var isDeleted =  Database.Current.CoreCB.IsDeleted( documentId );

            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {                
                var headerInList = Items.FirstOrDefault(h => h.RowId == rowId);

                // A listed header is removed if the document is gone or deleted, and replaced
                // otherwise. An unlisted header is added only if it still exists.
                if (headerInList != null)
                {
                    if( headerInDb == null || isDeleted)
                    {
                        Items.Remove(headerInList);
                    }
                    else
                    {
                        // Replacing at the same index keeps the header's position in the list.
                        Items[Items.IndexOf( headerInList)] = headerInDb;
                    }
                }
                else if( headerInDb != null)
                {
                    Items.Add(headerInDb);
                }

            });
        }
        async Task ShowSettings()
        {
            try
            {
                 var p = new View.Private.Accounting.Settings();


                // The settings page opens modally; any failure is reported on the main thread.
                await FrameModel.Current.Navigation.PushModalAsync(p);

            }
            catch (Exception exSS)
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => SetError( exSS , false));

            }
        }

    }
}
