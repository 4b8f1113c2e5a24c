/*
 * A page without a navigation bar that binds its XAML to its own AboutModel and passes the page's
 * appearing and disappearing events on to that model.
 */
using Elravan.Mobile.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        private readonly AboutModel _model;

        public About()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _model = new AboutModel();

            // Bindings declared in the XAML resolve against this model from here on.
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page is shown, not only once after construction.
            await _model.Activated();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await _model.Deactivated();
        }
    }
}
