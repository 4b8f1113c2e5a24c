using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.User;
using System;

namespace Elravan.API.Models.Accounting
{
    /// <summary>
    /// Encapsulate actions for invoices
    /// </summary>
    public abstract class InvoiceActionsViewModel : ActionsViewModel<IHeaderBase>
    {
        /// <summary>
        /// User should be able to edit the invoice
        /// </summary>
        protected abstract Task DoEdit();
        /// <summary>
        /// User should be able to print invoice
        /// </summary>
        protected abstract Task DoPrint();
        /// <summary>
        /// Copy to clipboard
        /// </summary>
        protected abstract Task DoCopy();
        /// <summary>
        /// Add a payment
        /// </summary>
        protected abstract Task DoPayment();
        /// <summary>
        /// Thows email at the customer
        /// </summary>
        protected abstract Task DoEmail(string email);
        /// <summary>
        /// Call the customer
        /// </summary>
        protected abstract Task DoCall(string phone);
        /// <summary>
        /// Delete the selected item
        /// </summary>
        protected abstract Task DoDelete();
        /// <summary>
        /// Create the actions available to the user
        /// </summary>
        protected InvoiceActionsViewModel(ICommandCreator creator) : base(creator)
        {
            // Edit, Print, Copy and Payment can only run while an item is selected. Email, Call
            // and Delete have no such check.
            EditCommand = creator.CreateCommand(
                async () =>
                    {
                        await DoEdit();
                    },
                () => SelectedItem != null);
            PrintCommand = creator.CreateCommand(
                async () =>
                {
                    await DoPrint();
                },
                () => SelectedItem != null);
            CopyCommand = creator.CreateCommand(
                async () =>
                {
                    await DoCopy();
                },
                () => SelectedItem != null);
            PaymentCommand = creator.CreateCommand(
                async () =>
                {
                    await DoPayment();
                },
                () => SelectedItem != null);
            EmailCommand = creator.CreateCommand<string>(
                async (email) =>
                    {
                        await DoEmail(email);
                    });
            // The phone number comes from the action's Tag, which PopulateActions sets to the
            // selected item's phone.
            CallCommand = creator.CreateCommand<string>(
                async (phone) =>
                {
                    await DoCall(phone);
                });
            // Whether Delete is offered is decided only when the action list is built. The command
            // itself checks neither the selection nor admin rights.
            DeleteCommand = creator.CreateCommand(
                async () =>
                {
                    await DoDelete();
                });
        }
        /// <summary>
        /// Command that contains the navigation to edit the entry
        /// </summary>
        public ICommand EditCommand { get; protected set; }
        /// <summary>
        /// Command that contains the navigation to print
        /// </summary>
        public ICommand PrintCommand { get; protected set; }
        /// <summary>
        /// Command that contains the navigation to create a copy of the entry
        /// </summary>
        public ICommand CopyCommand { get; protected set; }
        /// <summary>
        /// Command that contains the navigation to record a payment
        /// </summary>
        public ICommand PaymentCommand { get; protected set; }
        /// <summary>
        /// Command that emails the customer
        /// </summary>
        public ICommand EmailCommand { get; protected set; }
        /// <summary>
        /// Command that calls the customer
        /// </summary>
        public ICommand CallCommand { get; protected set; }
        /// <summary>
        /// Command that deletes the record
        /// </summary>
        public ICommand DeleteCommand { get; protected set; }
        /// <inheritdoc />
        public override void PopulateActions(IHeaderBase item, IUserBase user)
        {
            // SelectedItem is read after the base call. Actions are then rebuilt from scratch, so
            // entries from a previous item never linger.
            base.PopulateActions(item, user);
            Actions.Clear();
            // With nothing selected the action list is left empty.
            if(SelectedItem==null)
            {
                return;
            }
            // Edit is marked as the default action for the item.
            Actions.Add(new ActionItem()
            {
                Command = EditCommand,
                Icon = "\uF044",
                Text = Resources.Invoice_EditCommand,
                Tag = SelectedItem,
                IsDefault = true,
            });
            Actions.Add(new ActionItem()
            {
                Command = PrintCommand,
                Icon = "\uF02F",
                Text = Resources.Invoice_PrintCommand,
                Tag = SelectedItem,
            });
            Actions.Add(new ActionItem()
            {
                Command = CopyCommand,
                Icon = "\uF0C5",
                Text = Resources.Invoice_CopyCommand,
                Tag = SelectedItem,
            });
            // Call is offered only when the item has a non-blank phone number. Its Tag is that
            // number, passed to DoCall, not the item.
            if (!string.IsNullOrWhiteSpace(SelectedItem.Phone))
            {
                Actions.Add(new ActionItem()
                {
                    Command = CallCommand,
                    Icon = "\uF2B6",
                    Text = string.Format(Resources.Phone_Command, SelectedItem.Phone),
                    Tag = SelectedItem.Phone,
                });
            }
            // Deleting is offered only to company admins. It is flagged destructive so the view
            // can treat it differently.
            if (user.IsCompanyAdmin())
            {
                Actions.Add(new ActionItem()
                {
                    Command = DeleteCommand,
                    Icon = "\uF057",
                    Text = Resources.Delete_Command,
                    Tag = SelectedItem,
                    IsDestructive = true,
                });
            }
        }
    }
}
