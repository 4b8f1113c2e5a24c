/*
 * Exposes a bindable Database property that chooses which Couchbase database object becomes the
 * view's binding context, starting that database's replicator when none exists yet. Connectivity
 * events show ContentStack only while internet or constrained internet access is reported. A null
 * binding context hides the whole view.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatabaseIsBusy : ContentView
    {
        public static BindableProperty DatabaseProperty =
            BindableProperty.Create("Database", typeof(BusyDatabases), typeof(DatabaseIsBusy), BusyDatabases.NotSet, propertyChanged: OnDatabaseChanged, defaultBindingMode: BindingMode.OneWay);

        public DatabaseIsBusy()
		{
			InitializeComponent();
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any other access value, such as None, Local or Unknown, leaves this false and hides
            // ContentStack.
            var nowVisible = false;
            var access = e.NetworkAccess;

            switch (access)
            {
                case NetworkAccess.ConstrainedInternet:
                case NetworkAccess.Internet:
                    nowVisible = true;
                    break;
            }

            ContentStack.IsVisible = nowVisible;
        }

        public BusyDatabases Database
        {
            get { return (BusyDatabases)GetValue(DatabaseProperty); }
            set { SetValue(DatabaseProperty, value); }
        }

        static void OnDatabaseChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static, so the instance comes from bindable; any other bindable type
            // is ignored.
            if (!(bindable is DatabaseIsBusy valueControl))
            {
                return;
            }

            if (newValue is BusyDatabases busyDatabase)
            {
                switch (busyDatabase)
                {
                    case BusyDatabases.EBook:
                        // StartReplicator(true) runs only while Replicator is null, so switching
                        // back to the same database reuses its existing replicator.
                        if (Elravan.Couchbase.Database.Current.EBookCB.Replicator == null)
                        {
                            Elravan.Couchbase.Database.Current.EBookCB.StartReplicator(true);
                        }
                        valueControl.BindingContext = Elravan.Couchbase.Database.Current.EBookCB;
                        break;
                    case BusyDatabases.Core:
                        if (Elravan.Couchbase.Database.Current.CoreCB.Replicator == null)
                        {
                            Elravan.Couchbase.Database.Current.CoreCB.StartReplicator(true);
                        }
                        valueControl.BindingContext = Elravan.Couchbase.Database.Current.CoreCB;
                        break;
                    // NotSet or any other value clears the context, which OnBindingContextChanged
                    // turns into hiding the view.
                    default:
                        valueControl.BindingContext = null;
                        break;
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // This only hides; a later non-null context does not set IsVisible back to true here.
            if (BindingContext == null)
            {
                IsVisible = false;
            }
        }
    }
}
