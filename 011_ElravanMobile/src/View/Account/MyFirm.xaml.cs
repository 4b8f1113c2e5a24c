/*
 * Shows a firm and its users through a MyFirmModel that serves as the page's binding context, and
 * turns taps on user rows into model commands. Either constructor builds the model. It is
 * activated each time the page appears and deactivated each time it disappears, and it is disposed
 * only once the page is no longer on the navigation stack. Action-button popups toggle only for
 * company admins, and edit or delete taps close the enclosing popup before the command runs.
 */
using System;
using System.Linq;
using Elravan.API.Data.User;
using Elravan.Couchbase;
using Elravan.Mobile.View.Private.Controls;
using Elravan.Mobile.ViewModel.Account;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyFirm : CustomContentPage
    {
        private readonly MyFirmModel _model;

        public MyFirm()
        {
            InitializeComponent();
            // Uses the current database user, cast with as, so a user of any other type reaches
            // the model as null; no firm id is passed.
            _model = new MyFirmModel(Database.Current.User as Couchbase.User.User, null);
            BindingContext = _model;
        }

        public MyFirm(Couchbase.User.User user, Guid? firmId)
        {
            InitializeComponent();
            _model = new MyFirmModel(user, firmId);
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            SetBackButton(true);
            // Runs on every appearance, including a return from a page pushed on top of this one.
            await _model.Activated(null);
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Deactivation comes before the stack check, so it also happens when the page stays on
            // the stack under an editor.
            await _model.Deactivated();
            // Gone back from (not covered by an editor): the server database the model opened closes.
            if (FrameModel.Current.Navigation?.NavigationStack.Contains(this) != true)
                await _model.DisposeAsync();
        }

        void EmailBehavior_OnTapped(object sender, EventArgs e)
        {
            var view = sender as BindableObject;
            if (view != null)
            {
                var user = view.BindingContext as IUserBase;
                // The tapped view's binding context is the row's user. A view not bound to an
                // IUserBase, or a command that refuses that user, does nothing.
                if (user != null && _model.EmailCommand.CanExecute(user))
                {
                    _model.EmailCommand.Execute(user);
                }
            }
        }

        void WorkPhoneBehavior_OnTapped(object sender, EventArgs e)
        {
            var view = sender as BindableObject;
            if (view != null)
            {
                var user = view.BindingContext as IUserBase;
                if (user != null && _model.PhoneCommand.CanExecute(user))
                {
                    _model.PhoneCommand.Execute(user);
                }
            }
        }

        void TapBehavior_OnTapped(object sender, EventArgs e)
        {
            // Users who are not company admins, or a missing user, get no popup.
            if (_model.User == null || !_model.User.IsCompanyAdmin())
                return;

            ActionButton actionButton = null;

            // A tap from the row's StackLayout finds its child named ActionButtons, and a tap on
            // the ActionButton itself uses that button; either way each tap flips the popup's
            // state.
            var sl = sender as StackLayout;
            if (sl != null)
                actionButton = sl.FindByName<ActionButton>("ActionButtons");
            else
            {
                if (sender is ActionButton button)
                    actionButton = button;
            }

            if (actionButton != null)
            {
                actionButton.ThePopup.IsOpen = !actionButton.ThePopup.IsOpen;
            }
        }

        void HideActionButtons(object sender)
        {
            ActionButton actionButton = null;

            // Climbs parent by parent from the tapped layout to the nearest enclosing
            // ActionButton; if none is found, no popup is closed.
            if (sender is StackLayout sl)
            {
                var p = sl.Parent;
                while (p != null)
                {
                    if (p is ActionButton ab)
                    {
                        actionButton = ab;
                        break;
                    }
                    p = p.Parent;
                }
            }

            if (actionButton != null)
            {
                actionButton.ThePopup.IsOpen = false;
            }
        }

        void EditUser_Tapped(object sender, EventArgs e)
        {
            HideActionButtons(sender);
            // The tapped view's binding context, the row's user, is the command parameter.
            _model.EditUserCommand.Execute(((Xamarin.Forms.View)sender).BindingContext);
        }

        void DeleteUser_Tapped(object sender, EventArgs e)
        {
            HideActionButtons(sender);
            _model.DeleteUserCommand.Execute(((Xamarin.Forms.View)sender).BindingContext);
        }
    }
}
