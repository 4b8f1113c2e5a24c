/*
 * Login page that hides the navigation bar, binds a fresh LoginModel, chains Email to Password,
 * and focuses the email input each time it appears.
 */
using Elravan.Mobile.ViewModel.Public;
using Xamarin.Forms;

namespace Elravan.Mobile.View.Public
{
    public partial class Frame : CustomContentPage
    {
        public Frame()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            LoginModel viewModel = new LoginModel();

            BindingContext = viewModel;

            Email.NextView = Password;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first.
            Email.InputControl.Focus();
        }
    }
}
