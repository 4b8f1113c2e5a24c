/*
 * Offers edit and delete actions for any non-null user card group. Each action is bound to a
 * command that passes the group to an abstract handler a subclass implements. No permission check
 * applies, and the user argument only goes to the base.
 */
namespace Elravan.API.Models
{
    using DorvaLix.Core.ViewModels;
    using Elravan.API.Data;
    using Elravan.API.Data.User;
    using System.Threading.Tasks;

    public abstract class UserCardGroupActionsViewModel : ActionsViewModel<IUserCardGroup>
    {
        protected UserCardGroupActionsViewModel(ICommandCreator creator)
            : base(creator)
        {
            this.EditCommand = creator.CreateCommand<IUserCardGroup>(async (g) => await this.DoEdit(g));
            this.DeleteCommand = creator.CreateCommand<IUserCardGroup>(async (g) => await this.DoDelete(g));
        }

        public System.Windows.Input.ICommand EditCommand { get; }

        public System.Windows.Input.ICommand DeleteCommand { get; }

        public override void PopulateActions(IUserCardGroup group, IUserBase user)
        {
            base.PopulateActions(group, user);

            // Clearing after the base call leaves an empty list for a null group.
            this.Actions.Clear();

            if (this.SelectedItem == null)
            {
                return;
            }

            this.Actions.Add(new ActionItem()
            {
                Text = "Edit Group",
                Icon = "\uF044",
                Command = this.EditCommand,
                CommandParameter = group,
                Tag = group,
            });

            // Delete is marked destructive; unlike the other action lists here, neither action is
            // marked default.
            this.Actions.Add(new ActionItem()
            {
                Text = "Delete Group",
                Icon = "\uF044",
                Command = this.DeleteCommand,
                CommandParameter = group,
                Tag = group,
                IsDestructive = true,
            });
        }

        protected abstract Task DoEdit(IUserCardGroup group);

        protected abstract Task DoDelete(IUserCardGroup group);
    }
}
