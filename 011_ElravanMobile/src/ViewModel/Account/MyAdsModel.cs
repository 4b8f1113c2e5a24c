/*
 * Loads the signed-in user's ads through the shared base model and, when there are any, opens them
 * in an eBook results page for proofing. Busy state and navigation are queued on the main thread
 * while loading runs on the calling thread. Connectivity changes update IsConnected, and
 * validation errors are raised on the main thread.
 */
using DorvaLix.Xamarin.Forms.Model;
using Elravan.Document;
using Elravan.Couchbase;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.ViewModel.Private;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elravan.Mobile.ViewModel.Account
{
    public class MyAdsModel : Elravan.API.Models.Account.MyAdsModel
    {
        public MyAdsModel() : 
            
            base(
                Database.Current.UserId,
                DorvaLix.Xamarin.Forms.PlatformSpecific.PlatformCode,
                Settings.ApiUrl,
                new CommandCreator(),
                new MessageDisplay())
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsConnected = App.IsConnected(e.NetworkAccess);
        }

        protected override void SetError(List<ValidationResult> results)
        {
            MainThread.BeginInvokeOnMainThread(() => base.SetError(results));
        }

        /// <summary>
        /// IsBusy is set before base.GetItems runs. It is cleared either on the no-ads path or just
        /// before the results page is pushed.
        /// </summary>
        protected override async Task GetItems(bool clearAll = true, bool insertNotAppend = false)
        {
            try
            {
               
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                    BusyMessage = "Getting ads...";
                });

                await base.GetItems(clearAll, insertNotAppend);

                // With no ads the busy state is cleared and no page is opened.
                if (Items.Count == 0)
                {
                    MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
                    return;
                }

                // The options carry every loaded ad as a listing, so the results page shows
                // exactly those ads under a fixed handset name.
                var options = new DocumentSearchOptions(UserId)
                {
                    HandSetName = "My Ads (for Proofing ONLY)"
                };

                options.Listings.AddRange(Items);

                // The page is built and pushed on the main thread because it is a UI element.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    var eBookResults = new EBookResults(options, true);

                    IsBusy = false;

                    await FrameModel.Current.Navigation.PushAsync(eBookResults);
                });
            }
            catch (Exception ex)
            {
                // Exceptions from loading or building the options come here. The queued
                // main-thread actions run after this method returns, so their exceptions are not
                // caught by this block.
                SetError(ex, false);
            }
        }
    }
}
