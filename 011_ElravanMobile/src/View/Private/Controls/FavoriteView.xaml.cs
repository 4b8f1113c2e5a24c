/*
 * Toggles a favorite's action panel on tap, filling the view's Actions model from the bound
 * favorite and the current database user before showing it.
 */
using System;
using Elravan.API.Data;
using Elravan.Couchbase;
using Elravan.Mobile.ViewModel.Private.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoriteView : ContentView
    {       
        public FavoriteActionsModel Actions { get; } = new FavoriteActionsModel();

        public FavoriteView()
        {
            InitializeComponent();
        }

        private void AButton_OnTapped(object sender, EventArgs e)
        {
            // A tap while the panel is open only hides it; the actions are rebuilt on the next
            // open.
            if (Actions.AreActionsDisplayed)
            {
                Actions.AreActionsDisplayed = false;
                return;
            }
                

            // The panel stays closed unless the binding context is an IFavorite.
            if (BindingContext is IFavorite listing)
            {
                // Actions are filled before the display flag is set.
                Actions.PopulateActions(listing, Database.Current.User);
                Actions.AreActionsDisplayed = true;
            }
        }
    }
}
