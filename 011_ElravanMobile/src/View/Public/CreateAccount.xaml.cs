/*
 * Sets up an account-creation page: the constructor builds a CreateAccountModel from the listing
 * and modal flag, binds it as the page's data, and re-raises the model's AccountCreated event to
 * the page's own subscribers. On its first appearance, the page puts focus on the Email field.
 */
using System;
using Xamarin.Forms.Xaml;
using DorvaLix.Xamarin.Forms;
using Elravan.Mobile;
using Elravan.API.Security;
using Elravan.Mobile.ViewModel.Account;
using Elravan.API.Data;

namespace Elravan.Mobile.View.Public
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccount : DialogPage
    {
        /// <summary>
        /// Set after the first OnAppearing, so Email gets focus only once and not each time the
        /// page reappears.
        /// </summary>
        private bool _isShown = false;
        public event EventHandler<GenericUser> AccountCreated;

        public CreateAccount(IDirectory listing = null, bool isModal = false) : base(isModal)
        {
            InitializeComponent();

            var model = new CreateAccountModel(listing, isModal);
            model.AccountCreated += _model_AccountCreated;

            BindingContext = model;
        }

        private void _model_AccountCreated(object sender, GenericUser e)
        {
            // Passes on the model as sender, not this page; with no subscribers the event is
            // skipped.
            AccountCreated?.Invoke(sender, e);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_isShown)
            {
                Email.Focus();
                _isShown = true;
            }
        }
    }
}
