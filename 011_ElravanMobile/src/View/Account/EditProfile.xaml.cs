/*
 * Dialog page for editing a user profile: it binds an EditProfileModel, removes admin-only rows
 * when the model excludes admin settings, and passes the model's save event on to the page's
 * subscribers.
 */
using System;
using Elravan.API.Data.User;
using Elravan.Mobile.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfile : DialogPage
    {
        private readonly EditProfileModel _model;

        public event EventHandler<IUserBase> ItemSaved; 

        public EditProfile(IUserBase user, bool isNewUser, Elravan.API.Data.IDatabaseManager manager)
            : base(true)
        {
            InitializeComponent();

            var mainUser = Couchbase.Database.Current.User;
            // The admin flag falls back to false when there is no current database user.
            _model = new EditProfileModel(user, manager, mainUser?.IsCompanyAdmin() ?? false, isNewUser);
            _model.ItemSaved += Model_ItemSaved;

            BindingContext = _model;

            if (!_model.IncludeAdminSettings)
            {
                // Removing these rows from the table hides the admin section and the
                // reset-password cell.
                TheTable.Root.Remove(AdminSection);
                PersonalSection.Remove(ResetPasswordCell);

            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                ((Entry)Password1.InputControl).IsPassword = false;
                ((Entry)Password2.InputControl).IsPassword = false;
            }
            
            Email.InputControl.Focus();
        }

        private void Model_ItemSaved(object sender, IUserBase e)
        {
            // Re-raises with _model.Item rather than the argument e, and with this page as sender.
            ItemSaved?.Invoke(this, _model.Item);
        }

    }
}
