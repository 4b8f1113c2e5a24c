/*
 * Provides two actions for a selected favorite, view and delete. Each is bound to a command that
 * passes the favorite to an abstract handler that a subclass supplies. Every non-null favorite
 * gets both actions, with no permission check.
 */
namespace Elravan.API.Models
{
    using DorvaLix.Core.ViewModels;
    using Elravan.API.Data;
    using Elravan.API.Data.User;
    using System.Threading.Tasks;

    public abstract class FavoriteActionsViewModel : ActionsViewModel<IFavorite>
    {
        protected FavoriteActionsViewModel(ICommandCreator creator)
            : base(creator)
        {
            this.ViewCommand = creator.CreateCommand<IFavorite>(async (f) => await this.DoView(f));
            this.DeleteCommand = creator.CreateCommand<IFavorite>(async (f) => await this.DoDelete(f));
        }

        public System.Windows.Input.ICommand ViewCommand { get; protected set; }

        public System.Windows.Input.ICommand DeleteCommand { get; protected set; }

        public override void PopulateActions(IFavorite item, IUserBase user)
        {
            base.PopulateActions(item, user);

            // Clearing after the base call means passing null empties the list and leaves
            // SelectedItem null.
            this.Actions.Clear();

            if (this.SelectedItem == null)
            {
                return;
            }

            // View comes first and is marked default, and delete follows as destructive, so only
            // the null check changes the list.
            this.Actions.Add(new ActionItem()
            {
                Text = Resources.Favorite_ViewCommand,
                Icon = "\uF35D",
                Command = this.ViewCommand,
                CommandParameter = item,
                Tag = item,
                IsDefault = true,
            });

            this.Actions.Add(new ActionItem()
            {
                Text = Resources.Favorite_DeleteCommand,
                Icon = "\uF057",
                Command = this.DeleteCommand,
                CommandParameter = item,
                Tag = item,
                IsDestructive = true,
            });
        }

        protected abstract Task DoView(IFavorite favorite);

        protected abstract Task DoDelete(IFavorite favorite);
    }
}
