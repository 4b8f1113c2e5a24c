/*
 * Turns each product command into a call on the matching abstract Do method. PopulateActions
 * rebuilds the Actions list for one product from the user's admin status and the product's active
 * flag.
 */
using DorvaLix.Core.ViewModels;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.User;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elravan.API.Models.Accounting
{
    /// <summary>
    /// Builds the per-product action list (edit, activate or deactivate, delete). Subclasses
    /// implement what each action does.
    /// </summary>
    public abstract class ProductActionsViewModel : ActionsViewModel<IProduct>
    {
        public ProductActionsViewModel(ICommandCreator creator) : base(creator)
        {
            // Each command passes its CommandParameter, which is the product set on the action
            // item, to its Do method.
            EditCommand = creator.CreateCommand<IProduct>(async p => await DoEdit(p));
            DeactivateCommand = creator.CreateCommand<IProduct>(async p => await DoDeactivate(p));
            ActivateCommand= creator.CreateCommand<IProduct>(async p => await DoActivate(p));
            DeleteCommand = creator.CreateCommand<IProduct>(async p => await DoDelete(p));
        }

        public ICommand EditCommand { get; }
        
        public ICommand DeactivateCommand { get; }

        public ICommand ActivateCommand { get; }

        public ICommand DeleteCommand { get; }

        protected abstract Task DoEdit(IProduct product);

        protected abstract Task DoDeactivate(IProduct product);

        protected abstract Task DoActivate(IProduct product);

        protected abstract Task DoDelete(IProduct product);

        public override void PopulateActions(IProduct item, IUserBase user)
        {
            base.PopulateActions(item, user);
            // Actions is cleared after the base call, so anything the base added is discarded. A
            // user without a selected item or company-admin rights sees an empty list.
            Actions.Clear();

            if (SelectedItem == null || !user.IsCompanyAdmin()) return;

            // Edit is the default action. Its Tag is SelectedItem, while the other actions are
            // tagged with the item argument.
            Actions.Add(new ActionItem { Command = EditCommand, CommandParameter = item, Icon = "\uF044", Text = Resources.Products_EditCommand, Tag = SelectedItem, IsDefault = true });

            // Exactly one of Deactivate or Activate is shown, chosen by IsActive. Delete is added
            // in both cases, so an admin always sees three actions.
            if (item.IsActive)
            {
                Actions.Add(new ActionItem { Text = Resources.Products_DeactivateCommand, Icon = "\uF044", Command = DeactivateCommand, CommandParameter = item, Tag = item, IsDestructive = true });
            }
            else
            {
                Actions.Add(new ActionItem { Text = Resources.Products_ActivateCommand, Icon = "\uF0E2", Command = ActivateCommand, CommandParameter = item, Tag = item });
            }
            Actions.Add(new ActionItem { Text = Resources.Delete_Command, Icon = "\uF057", Command = DeleteCommand, CommandParameter = item, Tag = item, IsDestructive = true });
        }
    }
}
