/*
 * Page that binds to an AccountDetailsModel built from an optional listing id and activates that
 * model each time the page appears.
 */
using System;
using Elravan.Mobile.Styles;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaLix.Core.ViewModels;
using Elravan.Mobile.ViewModel.OfficeStaff;

namespace Elravan.Mobile.View.Private.OfficeStaff
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetails : ContentPage
    {
        private readonly AccountDetailsModel _model;

        public AccountDetails(Guid? listingId)
        {
            InitializeComponent ();

            // A null id becomes Guid.Empty, so the model always receives a value.
            _model = new AccountDetailsModel(listingId ?? Guid.Empty);

            BindingContext = _model;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // This runs again whenever the page reappears, not only on first display.
            await _model.Activated();
        }
    }
}
