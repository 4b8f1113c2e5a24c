/*
 * Sets up the app's styles, one shared Database instance and connectivity settings, then shows a
 * startup page until the database state decides the root page. OnStart reads the stored user id.
 * With no user it picks the root page at once. Otherwise it opens the database, subscribes to its
 * open-changed event and also checks once right away, so SetMainPage runs whether the database is
 * already open or opens later. OnSleep suspends the database, and OnResume resumes it and
 * subscribes again when resuming returns false.
 */
using System;
using System.Linq;
using System.Net.Http;
using DorvaLix.Xamarin.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml; using Elravan.Couchbase; using Elravan.Mobile.View.Init; using Elravan.Mobile.View.Private;

namespace Elravan.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Lazy delays building the client until Client is first read, and its default thread-safe
        /// mode makes every caller share one instance.
        /// </summary>
        private static readonly Lazy <HttpClient> _httpClientUserInitiated = new Lazy <HttpClient> (CreateHttpClient);

        public App ()
        {
            InitializeComponent ();
            // Merged after InitializeComponent so the resources declared in App.xaml are loaded
            // first.
            foreach (var styles in new ResourceDictionary [] { new Styles.Forms (), new Styles.Grid (), new Styles.Lists (), new Styles.Navigation (), new Styles.NotesContacts (), new Styles.EBook (), new Styles.Html () })
                Resources.MergedDictionaries.Add (styles);

            Device.SetFlags (new [] { "SwipeView_Experimental", "Shell_UWP_Experimental" });

            // Built in the constructor because OnStart, OnSleep and OnResume all read
            // Database.Current.
            var database = new Database (Settings.DatabaseServerAddress, false, true, false, false, '\0', true, true)
            {
                PlatformCode = DorvaLix.Xamarin.Forms.PlatformSpecific.PlatformCode
            };

            Database.Current = database;

            Config.ApplicationAssembly = GetType ().Assembly;
            Config.ConnectivityUri = Settings.ApiUrl;

            Settings.SetCulture ();

            // The StartupPage stays visible until SetMainPage replaces it.
            MainPage = new CustomNavigationPage (new StartupPage ());
        }

        public void SetMainPage ()
        {
            // Runs on the UI thread because callers arrive after ConfigureAwait(false) awaits or
            // from a database event.
            MainThread.BeginInvokeOnMainThread (() =>
            {
                // The checks run in order and the first match wins: no user, then no current
                // volume, then a volume needing download or differing from CurrentVolume[0], then
                // PC, else the shell.
                if (Settings.UserId == Guid.Empty) {
                    MainPage = new CustomNavigationPage (new View.Public.Frame ());
                }
                else if (!Database.Current.HasCurrentVolume) {
                    MainPage = new CustomNavigationPage (new NeedsCurrentVolume ());
                }
                else if (Settings.VolumeNeedsDownload || Settings.VolumeInUse != Database.CurrentVolume [ 0 ]) {
                    MainPage = new CustomNavigationPage (new View.Init.Init ());
                }
                else if (Settings.IsPC) {
                    MainPage = new FrameFull ();
                }
                else {
                    var shell = new MainShell ();
                    // The view model gets the shell's navigation before the shell becomes
                    // MainPage.
                    ViewModel.Private.FrameModel.Current.Navigation = shell.Navigation;

                    MainPage = shell;
                }
            });
        }

        //https://forums.xamarin.com/discussion/131056/get-current-page-in-xamarins-navigation-stack
        public static Page CurrentPage {
            get {
                Page currentPage = null;
                // Uses the top of the navigation stack, falling back to MainPage itself when the
                // stack is null or empty.
                if (Current.MainPage.Navigation.NavigationStack != null)
                    currentPage = Current.MainPage.Navigation.NavigationStack.LastOrDefault ();
                if (currentPage == null)
                    currentPage = Current.MainPage;
                return currentPage;
            }
        }

        /// <summary>
        /// Constrained internet counts as connected, as well as full internet.
        /// </summary>
        public static bool IsConnected (NetworkAccess access) => access == NetworkAccess.ConstrainedInternet || access == NetworkAccess.Internet;

        /// <summary>
        /// Checks iOS devices and returns false if device is too slow (for the sake of dictionary search).
        /// </summary>
        public static bool IsFastDevice {
            get {
                // Only iOS models are rated, so every other platform returns true.
                if (Device.RuntimePlatform == Device.iOS) {
                    var model = DeviceInfo.Model;
                    string[] items = model.Split (',');
                    if (model.StartsWith ("iPhone")) {
                        // "iPhone9,1" gives "iPhone9", so 9 < 10 and the result is false, while
                        // "iPhone12,3" passes. An unparsable number falls through to true.
                        if (int.TryParse (items [ 0 ].Replace ("iPhone", string.Empty), out var number) && number < 10) {
                            return false;
                        }
                    }
                    else if (model.StartsWith ("iPad")) {
                        // Same rule for iPads with a cutoff of 8, so "iPad7,5" is slow.
                        if (int.TryParse (items [ 0 ].Replace ("iPad", string.Empty), out var number) && number < 8) {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        private static HttpClient CreateHttpClient ()
        {
            return new HttpClient ();
        }

        /// <summary>
        /// Shared <see cref="HttpClient"/> for user-initiated tasks.
        /// </summary>
        public static HttpClient Client {
            get {
                var client = _httpClientUserInitiated.Value;
                if (client == null) {
                    throw new Exception ("HTTP client cannot initialize");
                }

                return client;
            }
        }

        protected override async void OnStart ()
        {
            base.OnStart ();

            // Handle when your app starts
            AppCenter.Start ("ios=<ios-app-secret>;" +
                   "uwp=<uwp-app-secret>;" +
                   "android=<android-app-secret>",
                   typeof (Analytics), typeof (Crashes));

            // The database gets the user id before it is opened.
            Database.Current.UserId = Settings.UserId;
            if (Database.Current.UserId == Guid.Empty) {
                SetMainPage ();
                return;
            }

            // The code after this await may run off the UI thread, which is why SetMainPage
            // marshals its work.
            await Database.Current.Open (true, false).ConfigureAwait (false);
            Database.Current.CoreCB.OpenChangedAfterCheckingForUser += CoreCB_OpenChangedAfterCheckingForUser;
            // This direct call covers a database that was already open before the subscription.
            CoreCB_OpenChangedAfterCheckingForUser (this, EventArgs.Empty);
        }

        private void CoreCB_OpenChangedAfterCheckingForUser (object sender, EventArgs e)
        {
            // Nothing happens until the database reports open, so a later event triggers the page
            // choice.
            if (Database.Current.CoreCB.IsDatabaseOpen) {
                SetMainPage ();
            }
        }

        protected override void OnSleep ()
        {
            base.OnSleep ();

            Database.Current.Suspend ();
        }

        protected override async void OnResume ()
        {
            base.OnResume ();

            // A false result means the database is not ready yet, so the open-changed event will
            // pick the page once it opens.
            if (!await Database.Current.Resume ().ConfigureAwait (false)) {
                Database.Current.CoreCB.OpenChangedAfterCheckingForUser += CoreCB_OpenChangedAfterCheckingForUser;
            }
        }
    }
}
