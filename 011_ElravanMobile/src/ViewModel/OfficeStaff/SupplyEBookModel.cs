/*
 * Adapts the shared e-book provisioning view model to Xamarin.Forms. It posts validation errors to
 * the main thread and follows device connectivity. When the verification or save state changes, it
 * re-evaluates Verify and Retry. Success and cancel both navigate back.
 */
using DorvaLix.Xamarin.Forms.Model;
using Elravan.Mobile.ViewModel.Private;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.OfficeStaff
{
    /// <summary>
    /// This class is here to override some of the running threads when things happen
    /// so we are always accessing from the foreground
    /// </summary>
    public class SupplyEBookModel : Elravan.API.Models.OfficeStaff.SupplyEBookModel
    {
        /// <summary>
        /// Passes the current user, platform code, API URL and app command and message helpers to
        /// the base model.
        /// </summary>
        public SupplyEBookModel(Guid listingId)
            : base(listingId, Elravan.Couchbase.Database.Current.UserId, DorvaLix.Xamarin.Forms.PlatformSpecific.PlatformCode, Settings.ApiUrl, new CommandCreator(), new MessageDisplay())
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        #region Private Members

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsConnected = App.IsConnected(e.NetworkAccess);
        }

        /// <summary>
        /// Verify and Retry are offered as the steps they follow change.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only these four properties affect whether Verify or Retry can run; other changes do
            // not re-query the commands.
            switch (propertyName)
            {
                case nameof(NeedsVerification):
                case nameof(IsActivated):
                case nameof(IsInVerify):
                case nameof(IsInSave):
                    (VerifyCommand as Command)?.ChangeCanExecute();
                    (RetryCommand as Command)?.ChangeCanExecute();
                    break;
            }
        }

        #endregion //Private Members

        #region Overrides

        /// <summary>
        /// Validation results may come from background work, so the base handler runs on the main
        /// thread.
        /// </summary>
        protected override void SetError(List<ValidationResult> results)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                base.SetError(results);
            });
        }

        /// <summary>
        /// After a successful provisioning, the page closes the same way as on cancel.
        /// </summary>
        protected override async Task ProvisionSucceeded()
        {
            await this.DoNavigateBack();
        }


        protected override async Task DoCancel()
        {
            await this.DoNavigateBack();
        }

        #endregion //Overrides
    }
}
