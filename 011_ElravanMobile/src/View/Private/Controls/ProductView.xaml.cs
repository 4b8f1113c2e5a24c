/*
 * Tapping the button toggles a product action panel: a shown panel is hidden, and a hidden one is
 * filled from the bound product and the current database user, then shown.
 */
using System;
using Elravan.API.Data.Accounting;
using Elravan.Couchbase;
using Elravan.Mobile.ViewModel.Private.Accounting;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductView
    {
        public ProductActionsModel Actions { get; } = new ProductActionsModel();

        public ProductView()
        {
            InitializeComponent();
        }

        private void AButton_OnTapped(object sender, EventArgs e)
        {
            if (Actions.AreActionsDisplayed)
            {
                Actions.AreActionsDisplayed = false;
            }
            else
            {
                // Without a bound IProduct, the tap does nothing and the panel stays hidden.
                if (BindingContext is IProduct p)
                {
                    // Actions are filled before display so the panel opens with this product's
                    // entries.
                    Actions.PopulateActions(p, Database.Current.User);
                    Actions.AreActionsDisplayed = true;
                }
            }
        }
    }
}
