using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Models;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;
using Elravan.Mobile.View.Private.Editors;

namespace Elravan.Mobile.ViewModel.Private.Controls
{
    /// <summary>
    /// Actions on a user-defined listing group: edit and delete.
    /// </summary>
    public class UserCardGroupActionsModel : UserCardGroupActionsViewModel
    {        
        #region Constructors

        /// <summary>
        /// Constructs a new instance of UserCardGroupActionsModel
        /// </summary>
        public UserCardGroupActionsModel()
            : base(new CommandCreator())
        {
        }

        #endregion Constructors


        #region Methods

        protected override async Task DoEdit(IUserCardGroup group)
        {
            var model = new UserGroupEditor(group, null);
            await FrameModel.Current.Navigation.PushModalAsync(model);
        }

        protected override async Task DoDelete(IUserCardGroup group)
        {
            AreActionsDisplayed = false;

            if (group == null)
            {
                return;
            }

            // Here the first argument is the question and the second the heading; deletion runs
            // only on Yes.
            if (!(await new MessageDisplay().DisplayAlert("Are you sure you want to delete this group?", "Delete Group", "Yes", "No") == true))
            {
                return;
            }

            Database.Current.CoreCB.Delete((UserCardGroup)group);
        }

        #endregion Methods
    }
}
