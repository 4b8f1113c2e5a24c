/*
 * Shows a paged, filterable list of the current firm's products from the Couchbase core database.
 * GetItems loads one page of 25 into Items on the main thread and advances Options.PageIndex.
 * Changes to the name or active filters, and any changed product document, reload from page 0.
 * Adding and editing open a ProductEditor modal. Deleting removes a product that is not in use, or
 * marks it inactive after confirmation if it is.
 */
using DorvaLix.Core;
using Elravan.API.Data.Accounting;
using Elravan.API.Search;
using Elravan.Couchbase;
using Elravan.Mobile.View.Private.Accounting;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class ProductsModel : CollectionViewModelBase<IProduct>
    {
        #region Private Fields

        private bool _isFilterShown;

        #endregion //Fields

        #region Constructor

        public ProductsModel() : base(Database.Current.CoreCB, new[] { "Product" })
        {
            Title = Properties.Resources.Products_Title;
            Items = new ObservableCollectionExtended<IProduct>();
            Options = new ProductOptions
            {
                FirmGuid = Database.Current.FirmId.GetValueOrDefault(Guid.Empty),
                PageSize = 25
            };
            Options.PropertyChanged += Options_PropertyChanged;
            ShowHideFilterCommand = new Command(DoShowHideFilter);
            AddProductCommand = new Command(async () => await AddEditProduct(null));
            EditProductCommand = new Command<IProduct>(async (p) => await AddEditProduct(p));
            // CanDeleteProduct always returns true, so the delete command is always enabled.
            DeleteProductCommand = new Command<IProduct>(async (p) => await DeleteProduct(p), (p) => CanDeleteProduct(p));
        }

        #endregion //Constructor

        #region Public Properties

        public ProductOptions Options { get; }

        public bool IsFilterShown
        {
            get => _isFilterShown;
            set => SetProperty(ref _isFilterShown, value);
        }

        public Command AddProductCommand { get; }
        public Command<IProduct> EditProductCommand { get; }

        public Command ShowHideFilterCommand { get; }

        #endregion //Public Properties

        #region Public Methods

        private void DoShowHideFilter()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsFilterShown = !IsFilterShown;
            });
        }

        /// <summary>
        /// A null product means "add": a new active product is created for the current firm and
        /// user. Without a firm, UserFirmNotSetException is thrown and shown through SetError.
        /// </summary>
        private async Task AddEditProduct(IProduct product)
        {
            try
            {
                if (Database.Current.FirmId == null)
                {
                    throw new Elravan.API.Exceptions.UserFirmNotSetException();
                }

                if (product == null)
                {
                    product = new Elravan.Couchbase.Accounting.Product
                    {
                        RowId = Guid.NewGuid(),
                        OwnerFirmId = Database.Current.FirmId.Value,
                        CreateUserId = Database.Current.UserId,
                        CreateDate = DateTimeOffset.Now,
                        IsActive = true
                    };
                }
                var page = new ProductEditor(product);
                page.ItemSaved += Editor_ItemSaved;
                await FrameModel.Current.Navigation.PushModalAsync(page);
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SetError(ex, false);
                });
            }
        }

        /// <summary>
        /// Adds only products not already listed, so saving an existing product does not add it
        /// twice.
        /// </summary>
        private void Editor_ItemSaved(object sender, IProduct e)
        {
            if (!Items.Contains(e))
            {
                Items.Add(e);
                HasItems = true;
            }
        }

        public Command<IProduct> DeleteProductCommand { get; }

        private bool CanDeleteProduct(IProduct product)
        {
            return true;
        }

        /// <summary>
        /// Both branches cast to the Couchbase Product type before deleting or saving. Declining
        /// either prompt leaves the product unchanged.
        /// </summary>
        private async Task DeleteProduct(IProduct product)
        {
            var db = Database.Current;

            if (!db.Core.IsProductInUse(product))
            {
                if (!await FrameModel.Current.CurrentPage.DisplayAlert("Confirm Product Delete", $"Are you sure you want to delete {product.ProductName}?", "Yes", "No"))
                {
                    return;
                }
                db.CoreCB.Delete((Couchbase.Accounting.Product)product);
                Items.Remove(product);
            }
            else
            {
                if (!await FrameModel.Current.CurrentPage.DisplayAlert("Confirm Product Deactivate", $"{product.ProductName} is in use. Do you want to mark it as inactive?", "Yes", "No"))
                {
                    return;
                }
                product.IsActive = false;
                db.CoreCB.Save((Couchbase.Accounting.Product)product);
            }
        }

        /// <summary>
        /// GetItems sets IsActivated only on success, so a failed first load is tried again on the
        /// next call.
        /// </summary>
        protected async override Task DoInitNowThatDatabaseIsOpen()
        {
            if (IsActivated)
            {
                return;
            }
            await base.DoInitNowThatDatabaseIsOpen();
            await GetItems();
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Only the ProductName and IsActive filters trigger a reload; changes to PageIndex made by
        /// GetItems do not.
        /// </summary>
        private async void Options_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(Options.ProductName):
                case nameof(Options.IsActive):
                    await GetItems();
                    break;
            }
        }


        /// <summary>
        /// A product saved or deleted anywhere (editor, actions, sync) reloads the list from page 0.
        /// </summary>
        protected override void DocumentChanged(string documentId)
        {
            MainThread.BeginInvokeOnMainThread(async () => await GetItems());
        }

        #endregion //Private Methods

        #region Overrides

        /// <summary>
        /// With clearAll, the list and PageIndex reset to page 0; without it, the next page is
        /// added to the end. Example: a call that returns 25 items leaves PageIndex at 1 with
        /// HasMoreItems true; a later call that returns 10 sets HasMoreItems to false.
        /// </summary>
        protected override async Task GetItems(bool clearAll=true, bool insertNotAppend=false)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    IsBusy = true;
                    if (clearAll)
                    {
                        Items.Clear();
                        Options.PageIndex = 0;
                    }
                    int itemCount = 0;
                    foreach (var item in await Elravan.Couchbase.Database.Current.Core.FindProductsAsync(Options))
                    {
                        Items.Add(item);
                        itemCount++;
                    }

                    HasItems = Items.Count > 0;
                    Options.PageIndex++;
                    HasMoreItems = itemCount >= Options.PageSize;
                    IsBusy = false;
                    IsActivated = true;

                }
                catch (Exception ex)
                {
                    // On failure IsActivated stays false, so the next activation retries the load.
                    IsBusy = false;
                    SetError(ex, false);
                }
            });
        }

        #endregion //Overrides
    }
}
