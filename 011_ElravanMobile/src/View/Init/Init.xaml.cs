/*
 * Displays a startup page with localized help and offline text, a navigation bar without a back
 * button, and an InitModel as its binding context; appearing calls the model's Activated(null),
 * and disappearing awaits Deactivated before the base handler.
 */
using Elravan.Mobile.Properties;
using DorvaLix.Xamarin.Forms.UI;
using Elravan.Mobile.ViewModel;
using Elravan.Mobile.ViewModel.Init;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Init
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Init : CustomContentPage
    {
        readonly InitModel _model;

        public Init()
        {
            InitializeComponent();

            // HelpText and OfflineLabel come from the XAML, so they exist only after
            // InitializeComponent.
            HelpText.Html = Properties.Resources.Init_HelpText;
            OfflineLabel.Text = Properties.Resources.Offline;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            _model = new InitModel();
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _model.Activated(null);
        }

        /// <summary>
        /// Because this is async void, the caller does not wait, and base.OnDisappearing runs only
        /// after Deactivated completes.
        /// </summary>
        protected override async void OnDisappearing()
        {
            if (_model != null)
            {
                await _model.Deactivated();
            }

            base.OnDisappearing();
        }
    }
}
