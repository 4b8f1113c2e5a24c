/*
 * Shows the signed-in user's profile, taking the user from the current database and rebuilding
 * FullName and FullAddress in OnItemChanged. UpdateAccountCommand opens the profile editor modally
 * for the same user. When the editor reports a save, the derived strings are recomputed.
 */
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.Mobile.View.Account;
using Elravan.Mobile.ViewModel.Private;
using Elravan.Couchbase;
using Elravan.API.Data.User;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;

namespace Elravan.Mobile.ViewModel.Account
{
    public class ViewProfileModel : DorvaLix.Core.ViewModels.ViewModelItem<IUserBase>
    {
        private string _fullName;
        private string _fullAddress;
        private bool _isUpdatingAccount;

        #region Initialization & Disposal
       
        public ViewProfileModel() : base(null, new CommandCreator())
        {
            Title = Properties.Resources.ViewProfile_Title;

            // The current database's user may be null, in which case FullName and FullAddress stay
            // unset.
            Item = Database.Current.User;

            UpdateAccountCommand = new Command(async () => await DoUpdateAccount());
        }

        #endregion

        #region Major Properties

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public string FullAddress
        {
            get => _fullAddress;
            set => SetProperty(ref _fullAddress, value);
        }

        /// <summary>
        /// Exposes the platform newline so XAML bindings can join lines without hard-coding it.
        /// </summary>
        public string LineBreak
        {
            get => Environment.NewLine;
        }

        public bool IsUpdatingAccount
        {
            get => _isUpdatingAccount;
            set => SetProperty(ref _isUpdatingAccount, value);
        }

        #endregion

        #region Update account

        public Command UpdateAccountCommand { get; }
      
        private async Task DoUpdateAccount()
        {
            // The editor works on the same user instance shown here, against the app's current
            // database.
            var detailPage = new EditProfile(Item, false, Database.Current);

            detailPage.ItemSaved += Editor_ItemSaved;

            await FrameModel.Current.Navigation.PushModalAsync(detailPage);
        }

        /// <summary>
        /// A save changes fields on the same instance rather than replacing Item, so the derived
        /// strings must be rebuilt explicitly.
        /// </summary>
        private void Editor_ItemSaved(object sender, IUserBase e)
        {
            OnItemChanged();
        }

        #endregion

        #region Changed events

        protected override void OnItemChanged()
        {
            base.OnItemChanged();

            // With no user, the previous name and address strings are left as they were.
            if (Item != null)
            {
                FullName = Item.FullName();
                FullAddress = Item.FullAddress();
            }
        }

        #endregion
    }
}
