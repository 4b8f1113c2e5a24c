/*
 * Adapts the shared profile editor to the mobile app. It is always modal, builds a member API
 * client only while the device has network access, and marks the current database as updating a
 * user before a modified profile is saved.
 */
using Elravan.Couchbase;
using Elravan.API.Data.User;
using DorvaLix.Xamarin.Forms.Model;
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.ServiceLayer;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Account
{
    public class EditProfileModel : Elravan.API.Models.Account.EditProfileModel
    {
        #region Initialization & Disposal

        public EditProfileModel(IUserBase user, IDatabaseManager manager, bool includeAdminSettings, bool isNewUser = false) : 
            base(user, new CommandCreator(), manager, includeAdminSettings, isNewUser)
        {
            IsModal = true;
        }

        #endregion

        #region Method region methods

        protected override MemberHttpClient GetMemberHttpClient()
        {
            // This returns null when offline, so no client is built without network access.
            return App.IsConnected(Connectivity.NetworkAccess) ? 
                new MemberHttpClient(Settings.ApiUrl.AbsoluteUri, App.Client) : 
                (MemberHttpClient)null;
        }

        protected override async Task SaveItem()
        {
            if (IsModified)
            {
                // The flag is set only when something changed, so saving an untouched profile
                // leaves it as it was.
                Database.Current.InUserUpdating = true;
            }

            await base.SaveItem();
        }

        protected override async Task DoCancel()
        {
            // Cancel navigates back through the shared helper rather than popping a modal page
            // here.
            await this.DoNavigateBack();
        }

        #endregion
    }
}
