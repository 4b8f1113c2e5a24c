/*
 * Toggles an actions panel for the group bound to this view, rebuilding the actions from that
 * group and the current user each time the panel opens.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.Controls;
using Elravan.Couchbase;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupingView : ContentView
    {
        public UserCardGroupActionsModel Actions { get; } = new UserCardGroupActionsModel();

        public GroupingView()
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
                // A binding context that is not a group makes the tap do nothing, leaving the
                // panel hidden.
                if (this.BindingContext is IUserCardGroup group)
                {
                    // Populated before the flag is set, so the panel opens with this group's
                    // actions.
                    Actions.PopulateActions(group, Database.Current.User);
                    Actions.AreActionsDisplayed = true;
                } 
            }
        }
    }
}
