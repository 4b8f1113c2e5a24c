/*
 * Opens the local database for the chosen volume when the page appears, then hands control to the
 * app's main page; a missing user account instead resets the root to a navigation page around a
 * new Frame, and any other failure is shown in the Message label.
 */
using Elravan.API.Exceptions;
using Elravan.Couchbase;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Public
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostSplash : ContentPage
    {
        public PostSplash()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            // With no back button, the user cannot return from here.
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// Exceptions are caught inside because an async void override cannot be awaited by its
        /// caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                Database.Current.Volume = Settings.VolumeInUse;
                await Database.Current.Open(true, true);

                ((App)Application.Current).SetMainPage();
            }
            catch (UserAccountNotFoundException)
            {
                // The root page is replaced on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new CustomNavigationPage(new Frame());
                });
            }
            catch (Exception ex)
            {
                // The user stays on this page.
                Message.Text = ex.Message;
            }
        }
    }
}
