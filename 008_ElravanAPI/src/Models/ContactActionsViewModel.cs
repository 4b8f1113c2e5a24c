/*
 * Builds the action list for a selected contact: an email action, one call action for each
 * non-blank phone number, and edit and delete actions when the user may edit the contact. Each
 * action binds to one of four commands created in the constructor, and each command forwards its
 * parameter to an abstract handler that a subclass implements. PopulateActions clears and refills
 * Actions on every call, so it must run before the list is shown.
 */
namespace Elravan.API.Models
{
    using DorvaLix.Core.ViewModels;
    using Elravan.API.Data;
    using Elravan.API.Data.User;
    using System.Threading.Tasks;

    public abstract class ContactActionsViewModel : ActionsViewModel<IContact>
    {
        protected ContactActionsViewModel(ICommandCreator creator)
            : base(creator)
        {
            // Each lambda awaits the matching abstract handler with the CommandParameter the
            // action supplies, so the email and phone handlers get the raw address or number, and
            // edit and delete get the contact itself.
            this.EmailCommand = creator.CreateCommand<string>(async (e) => await this.DoEmail(e));
            this.PhoneCommand = creator.CreateCommand<string>(async (p) => await this.DoPhone(p));
            this.EditCommand = creator.CreateCommand<IContact>(async (c) => await this.DoEdit(c));
            this.DeleteCommand = creator.CreateCommand<IContact>(async (c) => await this.DoDelete(c));
        }

        public System.Windows.Input.ICommand EmailCommand { get; protected set; }

        public System.Windows.Input.ICommand PhoneCommand { get; protected set; }

        public System.Windows.Input.ICommand EditCommand { get; protected set; }

        public System.Windows.Input.ICommand DeleteCommand { get; protected set; }

        public override void PopulateActions(IContact contact, IUserBase user)
        {
            base.PopulateActions(contact, user);

            // Clearing comes after the base call, so a null contact leaves an empty list rather
            // than the previous contact's actions.
            this.Actions.Clear();
            
            if (this.SelectedItem == null)
            {
                return;
            }

            // Blank or whitespace-only fields add no action; for example, a contact with only a
            // work phone gets a single call action plus any edit actions.
            if (!string.IsNullOrWhiteSpace(contact.Email))
            {
                // Email is the only action marked default here, and it is missing when the contact
                // has no email.
                this.Actions.Add(new ActionItem()
                {
                    Text = Resources.Email_Command,
                    Icon = "\uF2B6",
                    Command = this.EmailCommand,
                    CommandParameter = contact.Email,
                    Tag = contact,
                    IsDefault = true
                });
            }

            if (!string.IsNullOrWhiteSpace(contact.MobilePhone))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = "Call Mobile: " + contact.MobilePhone,
                    Icon = "\uF3CD",
                    Command = this.PhoneCommand,
                    CommandParameter = contact.MobilePhone,
                    Tag = contact
                });
            }

            if (!string.IsNullOrWhiteSpace(contact.Phone))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = "Call Work Phone: " + contact.Phone,
                    Icon = "\uF098",
                    Command = this.PhoneCommand,
                    CommandParameter = contact.Phone,
                    Tag = contact
                });
            }

            if (!string.IsNullOrWhiteSpace(contact.OtherPhone))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = "Call Other Phone: " + contact.OtherPhone,
                    Icon = "\uF2A0",
                    Command = this.PhoneCommand,
                    CommandParameter = contact.OtherPhone,
                    Tag = contact
                });
            }

            // Edit and delete are added together or not at all, depending only on CanEdit for the
            // given user; delete is marked destructive.
            if (contact.CanEdit(user))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = "Edit Contact",
                    Icon = "\uF044",
                    Command = this.EditCommand,
                    CommandParameter = contact,
                    Tag = contact,
                });

                this.Actions.Add(new ActionItem()
                {
                    Text = "Delete Contact",
                    Icon = "\uF057",
                    Command = this.DeleteCommand,
                    CommandParameter = contact,
                    Tag = contact,
                    IsDestructive = true
                });
            }
        }

        protected abstract Task DoEmail(string email);

        protected abstract Task DoPhone(string phone);

        protected abstract Task DoEdit(IContact contact);

        protected abstract Task DoDelete(IContact contact);
    }
}
