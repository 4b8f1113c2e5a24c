/*
 * Starts the app shell and its background startup work. The constructor installs a busy-state
 * control template and the shell page. OnStart subscribes to gateway and database events, then
 * fetches permissions, initializes the database and fetches further data. It finally posts either
 * a session status or an error message to the main thread. OnSleep and OnResume remove and re-add
 * the same three handlers, which call AddGatewayAction or RemoveGatewayAction on App.INSTANCE. A
 * lazily built HttpClient is shared through a static property.
 */
using System;
using System.Collections.Generic;

using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Couchbase.Lite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Dynamic;

using DorvaLix.Xamarin.Forms;

using Telerik.XamarinForms.Primitives;

using Elravan.Document;
using Elravan.API;
using Elravan.Couchbase;
using Elravan.Mobile.Pages.Publication;
using Elravan.Mobile.Pages;

namespace Elravan.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static string AppName => AppInfo.Name;

		/// <summary>
		/// Joins version and build with a dash, so version 1.2 with build 45 yields "1.2-45".
		/// </summary>
		public static string Version => $"{AppInfo.VersionString}-{AppInfo.BuildString}";

        /// <summary>
        /// PublicationOnly lets concurrent first reads each run CreateHttpClient, but only the
        /// first finished client is stored, and every caller gets that one instance.
        /// </summary>
        private static readonly Lazy<HttpClient> _httpClientUserInitiated = new Lazy<HttpClient>(() => CreateHttpClient(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        public static HttpClient HttpClientUserInitiated => _httpClientUserInitiated.Value;

        public App ()
		{
			InitializeComponent();

            // Raises the per-host limit on concurrent connections for ServicePointManager-based
            // networking to 100.
            ServicePointManager.DefaultConnectionLimit = 100;
            
            // The factory runs each time the template is applied, so every templated control gets
            // its own view tree from GetBusyTemplate.
            ControlTemplate BusyTemplate = new ControlTemplate( () => GetBusyTemplate() );
            SetValue(Elravan.Mobile.App.BusyTemplateProperty, BusyTemplate);

			MainPage = new Elravan.Mobile.Pages.AppShell();
		}

        protected override async void OnStart ()
		{
            // Splash is handed to App.INSTANCE before any background startup work is queued.
            Elravan.Mobile.App.INSTANCE.SplashScreenPage = Splash;

            base.OnStart();
            // The subscriptions and all startup calls below run inside the lambda passed to
            // DaqctionUtil.RunActionNoWait.
            DaqctionUtil.RunActionNoWait(async () =>
            {
                Elravan.API.ElravanGateway.OnAction += OnGatewayAction;
                Elravan.API.ElravanGateway.OnActionCompleted += OnGatewayActionCompleted;
                Elravan.Couchbase.ElravanDatabase.DatabaseChanged += OnDatabaseChanged;

                // A permission fetch failure is only logged through Manage(Severity.Log), so
                // database initialization below still runs.
                try
                {
                    await ElravanDatabase.ApiSession.FetchCMSPermissions();
                    Console.WriteLine($"************************************");
                    foreach( var pm in ElravanDatabase.ApiSession.AppPermissions.Keys ) 
                    {
                        Console.WriteLine($"Permission = {pm}");
                    }
                    Console.WriteLine($"************************************");
                }
                catch( Exception e )
                {
                    e.Manage(Severity.Log);
                }
                await Task.Delay(0);
                
                try
                {          
                    // FetchOtherData runs only after Initialize completes. An exception from
                    // either skips the status update and reaches the catch, which shows the
                    // exception message.
                    await ElravanDatabase.Initialize();
                    await ElravanDatabase.ApiSession.FetchOtherData();
                    
                    // The lambda may run off the main thread, so UI-facing state is changed
                    // through BeginInvokeOnMainThread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Elravan.Mobile.App.INSTANCE.SetSessionStatus(MobileSessionStatusTypes.Time);
                    });
                }
                catch( Exception e )
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Elravan.Mobile.App.INSTANCE.SetErrorMessage($"Error initializing database {e.Message}");
                    });
                    await Task.Delay(0);
                }
            });
		}

		/// <summary>
		/// Each -= removes one matching subscription, so this pairs with the += in OnStart or
		/// OnResume and keeps handlers from running while the app is in the background.
		/// </summary>
		protected override void OnSleep ()
		{
            base.OnSleep();

            ElravanGateway.OnAction -= OnGatewayAction;
            ElravanGateway.OnActionCompleted -= OnGatewayActionCompleted;
            ElravanDatabase.DatabaseChanged -= OnDatabaseChanged;
		}

		protected override void OnResume ()
		{
            base.OnResume();

            ElravanGateway.OnAction += OnGatewayAction;
            ElravanGateway.OnActionCompleted += OnGatewayActionCompleted;
            ElravanDatabase.DatabaseChanged += OnDatabaseChanged;
		}

        /// <summary>
        /// If already on the main thread the call runs at once, otherwise it is posted there. The
        /// same pattern is used by the next two handlers.
        /// </summary>
        private void OnGatewayAction(ActionTypes action)
        {
            if( !Device.IsInvokeRequired ) Elravan.Mobile.App.INSTANCE.AddGatewayAction();
            else Device.BeginInvokeOnMainThread(() => Elravan.Mobile.App.INSTANCE.AddGatewayAction());
        }

        private void OnGatewayActionCompleted(ActionTypes action)
        {
            if (!Device.IsInvokeRequired) Elravan.Mobile.App.INSTANCE.RemoveGatewayAction();
            else Device.BeginInvokeOnMainThread(() => Elravan.Mobile.App.INSTANCE.RemoveGatewayAction());
        }

        /// <summary>
        /// A database change takes the same path as a completed gateway action and calls
        /// RemoveGatewayAction.
        /// </summary>
        private void OnDatabaseChanged( DatabaseChangedArgs arg )
        {
            if( !Device.IsInvokeRequired ) Elravan.Mobile.App.INSTANCE.RemoveGatewayAction();
            else Device.BeginInvokeOnMainThread(() => Elravan.Mobile.App.INSTANCE.RemoveGatewayAction());
        }

        /// <summary>
        /// Builds a user agent such as "Name/1.2 (com.example.app)" and a three-minute timeout.
        /// Cache headers on every request ask that no response be stored or served from cache
        /// without revalidation.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            var userAgent = $"{Xamarin.Essentials.AppInfo.Name}/{Xamarin.Essentials.AppInfo.VersionString} ({Xamarin.Essentials.AppInfo.PackageName})";

            var client = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(3)
            };
            client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
            {
                NoStore = true,
                NoCache = true,
                MaxAge = TimeSpan.Zero,
                MustRevalidate = true
            };

            return client;
        }

        /// <summary>
        /// Stacks, in order, an always-busy indicator, a title, a busy message, an error text and a
        /// retry button. Each TemplateBinding path reads from the BindingContext of the templated
        /// control's parent.
        /// </summary>
        private Xamarin.Forms.View GetBusyTemplate()
        {
            StackLayout layout = new StackLayout();
            RadBusyIndicator busyIndicator = new RadBusyIndicator() { HeightRequest = 150, WidthRequest = 150, AnimationContentWidthRequest = 150, AnimationContentHeightRequest = 150, IsBusy = true };

            Xamarin.Forms.Label title = new Xamarin.Forms.Label
            {
                FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Large, typeof(Xamarin.Forms.Label)),
                TextColor = (Xamarin.Forms.Color)Resources["DarkRed"],
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            title.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("Parent.BindingContext.Title"));

            Xamarin.Forms.Label message = new Xamarin.Forms.Label();
            message.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("Parent.BindingContext.BusyMessage"));

            Xamarin.Forms.Label error = new Xamarin.Forms.Label
            {
                TextColor = (Xamarin.Forms.Color)Resources["DarkRed"],
            };
            error.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("Parent.BindingContext.ErrorMessage"));

            Xamarin.Forms.Button retryButton = new Xamarin.Forms.Button { Text = "Retry", StyleClass = new List<string> { "Red" } };

            retryButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new TemplateBinding("Parent.BindingContext.RetryCommand"));
            // The button shows only while CanRetry is true, and pressing it runs RetryCommand from
            // the same binding context.
            retryButton.SetBinding(Xamarin.Forms.Button.IsVisibleProperty, new TemplateBinding("Parent.BindingContext.CanRetry"));

            layout.Children.Add(busyIndicator);
            layout.Children.Add(title);
            layout.Children.Add(message);
            layout.Children.Add(error);
            layout.Children.Add(retryButton);

            return layout;
        }
    }
}
