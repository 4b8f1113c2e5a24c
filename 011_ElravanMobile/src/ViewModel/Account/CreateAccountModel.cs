/*
 * Adapts the shared account-creation view model to the mobile app by giving it the current
 * database, signed-in user, API address and HTTP client. It keeps IsConnected in step with device
 * connectivity. Cancel closes the page only when it was shown modally, and validation errors reach
 * the base on the main thread.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.Couchbase;
using Xamarin.Essentials;
using Elravan.Mobile.ViewModel.Private;

namespace Elravan.Mobile.ViewModel.Account
{
    public class CreateAccountModel : Elravan.API.Models.Account.CreateAccountViewModel
    {
        #region Initialization & Disposal

        /// <summary>
        /// The parameterless form has no listing and is not modal, so DoCancel then does nothing.
        /// </summary>
        public CreateAccountModel() : this(null, false) { }

        public CreateAccountModel(Elravan.API.Data.IDirectory listing, bool isModal) : 
            
            base(
                Database.Current,
                Database.Current.User,
                listing,
                new CommandCreator(),
                new MessageDisplay(),
                Settings.ApiUrl.AbsoluteUri,
                App.Client)
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            PlatformCode = Database.Current.PlatformCode;
            IsModal = isModal;
        }
  
        #endregion

        #region Connectivy support

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // This is recomputed on every change from the new NetworkAccess value.
            IsConnected =  App.IsConnected(e.NetworkAccess);
        }

        #endregion

        #region Edit support methods

        protected override async Task DoCancel()
        {
            if (IsModal)
                await FrameModel.Current.Navigation.PopModalAsync();
        }

        protected override void SetError(List<ValidationResult> results)
        {
            // The call is marshalled to the main thread so bound error properties are updated
            // there, whatever thread validation ran on.
            MainThread.BeginInvokeOnMainThread(() => base.SetError(results));
        }

        #endregion
    }
}
