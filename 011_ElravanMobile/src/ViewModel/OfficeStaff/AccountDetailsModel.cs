/*
 * Adapts the shared account-details view model to Xamarin.Forms. Setters for ErrorMessage,
 * BusyMessage and IsBusy are posted to the main thread, so the base model can set them from any
 * thread. Because of this, a read straight after a background set may still return the old value.
 * The model follows device connectivity, re-checks SaveCommand when the item changes, and adds
 * users through a modal CreateAccount page.
 */
using DorvaLix.Xamarin.Forms.Model;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Elravan.Mobile.View.Public;
using Elravan.API.Security;

namespace Elravan.Mobile.ViewModel.OfficeStaff
{
    /// <summary>
    /// This class is here to override some of the running threads when things happen
    /// so we are always accessing from the foreground
    /// </summary>
    public class AccountDetailsModel : Elravan.API.Models.OfficeStaff.AccountDetailsModel
    {
        /// <summary>
        /// Passes this app's command creator, message display, API URL and HTTP client to the base
        /// model.
        /// </summary>
        public AccountDetailsModel(Guid listingId) 
            : base(listingId, Elravan.Couchbase.Database.Current.UserId, DorvaLix.Xamarin.Forms.PlatformSpecific.PlatformCode, new CommandCreator(), new MessageDisplay(), Settings.ApiUrl, App.Client)
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        #region Public Members

        public override string ErrorMessage
        {
            get 
            {
                return base.ErrorMessage;
            }
            set
            {
                // The value is applied later on the main thread; until then the getter returns the
                // previous value.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    base.ErrorMessage = value;
                });
            }
        }

        public override string BusyMessage
        {
            get
            {
                return base.BusyMessage;
            }
            set
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    base.BusyMessage = value;
                });
            }
        }

        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    base.IsBusy = value;
                });
            }
        }

        #endregion //Public Members

        #region Private Members

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Keeps IsConnected in step with the network state reported by App.IsConnected.
            IsConnected = App.IsConnected(e.NetworkAccess);
        }

        /// <summary>
        /// A changed item can change whether saving is allowed, so the Save button's CanExecute is
        /// re-evaluated.
        /// </summary>
        protected override void OnItemChanged()
        {
            base.OnItemChanged();
            (SaveCommand as Command)?.ChangeCanExecute();
        }

        #endregion //Private Members

        #region Overrides

        /// <summary>
        /// The new user is reported back through AccountCreated, not through the value of this
        /// method.
        /// </summary>
        protected async override Task DoAddUser()
        {
            var addUserPage = new CreateAccount(Item, true);
            addUserPage.AccountCreated += AddUserPage_AccountCreated;
            await App.CurrentPage.Navigation.PushModalAsync(addUserPage);
        }

        /// <summary>
        /// The modal is popped even when no user was created. The new user is added to Users and,
        /// if an editor is present, to VolumeEditor as a UserWrapper.
        /// </summary>
        private async void AddUserPage_AccountCreated(object sender, GenericUser e)
        {
            if (e != null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Users.Add(e);
                    VolumeEditor?.Items.Add(new Elravan.API.Models.Account.UserWrapper<Elravan.API.Security.UserVolume>(e));
                });
            }
            await App.CurrentPage.Navigation.PopModalAsync();
        }

        #endregion //Overrides


    }
}
