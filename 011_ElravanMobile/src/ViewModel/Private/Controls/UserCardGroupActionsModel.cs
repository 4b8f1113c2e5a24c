/*
 * Builds and runs the action menu of a user card group. It adds a View Group entry ahead of the
 * base actions, opens the group editor modally for editing, and deletes the group through the core
 * API after confirmation.
 */
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Models;
using Elravan.Couchbase;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.View.Private.Editors;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private.Controls
{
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

        /// <summary>
        /// The group's cards are viewed from its menu too.
        /// </summary>
        public override void PopulateActions(IUserCardGroup group, API.Data.User.IUserBase user)
        {
            // The base fills Actions first, so inserting at index 0 afterwards puts View Group at
            // the top; a null group gets only the base actions.
            base.PopulateActions(group, user);
            if (group != null)
                Actions.Insert(0, new DorvaLix.Core.ViewModels.ActionItem { Text = "View Group", Icon = "\uF06E", Command = ViewCommand, CommandParameter = group, Tag = group });
        }

        /// <summary>
        /// Each read of this property builds a new Command, which hides the menu and pushes the
        /// group's page onto the navigation stack, not modally.
        /// </summary>
        private Command<IUserCardGroup> ViewCommand => new Command<IUserCardGroup>(async g =>
        {
            AreActionsDisplayed = false;
            await FrameModel.Current.Navigation.PushAsync(new MyGroup(g));
        });

        protected override async Task DoEdit(IUserCardGroup group)
        {
            AreActionsDisplayed = false;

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

            // Anything but an explicit true from the dialog cancels the deletion.
            if (!(await new MessageDisplay().DisplayAlert("Are you sure you want to delete this group?", "Delete Group", "Yes", "No") == true))
            {
                return;
            }

            // A group still holding cards is only set inactive (DeleteGroupAsync).
            await Database.Current.Core.DeleteGroupAsync(group.RowId);
        }

        #endregion Methods
    }
}
