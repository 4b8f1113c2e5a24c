/*
 * Builds the action list for a selected note or task: email and work-phone actions when those
 * fields are filled, then edit, complete and delete when the user may edit it. Unlike the other
 * action view models here, its five commands take no parameter and act on SelectedItem when they
 * run, so PopulateActions must have set it first. The user passed in is kept in User for
 * subclasses.
 */
namespace Elravan.API.Models
{
    using DorvaLix.Core.ViewModels;
    using Elravan.API.Data;
    using Elravan.API.Data.User;
    using System.Threading.Tasks;

    public abstract class NotesTasksActionsViewModel : ActionsViewModel<INote>
    {
        protected NotesTasksActionsViewModel(ICommandCreator creator)
            : base(creator)
        {
            // These commands never read the CommandParameter set on each action; they read
            // SelectedItem when they run, so changing the selection between building and running
            // an action changes which note is acted on.
            this.EditCommand = creator.CreateCommand(async () => await this.DoEdit(this.SelectedItem));
            this.DeleteCommand = creator.CreateCommand(async () => await this.DoDelete(this.SelectedItem));
            this.CompleteCommand = creator.CreateCommand(async () => await this.DoComplete(this.SelectedItem));
            this.EmailCommand = creator.CreateCommand(async () => await this.DoEmail(this.SelectedItem.Email));
            this.PhoneCommand = creator.CreateCommand(async () => await this.DoPhone(this.SelectedItem.Phone));
        }

        protected IUserBase User { get; set; }

        public System.Windows.Input.ICommand EditCommand { get; }

        public System.Windows.Input.ICommand DeleteCommand { get; }

        public System.Windows.Input.ICommand CompleteCommand { get; }

        public System.Windows.Input.ICommand EmailCommand { get; }

        public System.Windows.Input.ICommand PhoneCommand { get; }

        public override void PopulateActions(INote note, IUserBase user)
        {
            // User is stored first, so it is updated even when the note is null and the method
            // returns early.
            this.User = user;

            base.PopulateActions(note, user);

            this.Actions.Clear();

            if (this.SelectedItem == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(note.Email))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = Resources.Email_Command,
                    Icon = "\uF2B6",
                    Command = this.EmailCommand,
                    CommandParameter = note.Email,
                    Tag = note,
                    IsDefault = true
                });
            }

            // Only the Phone field is checked, so at most one call action is added.
            if (!string.IsNullOrWhiteSpace(note.Phone))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = "Call Work Phone: " + note.Phone,
                    Icon = "\uF098",
                    Command = this.PhoneCommand,
                    CommandParameter = note.Phone,
                    Tag = note,
                });
            }

            // Edit and delete depend only on CanEdit, and the complete action is nested inside, so
            // it never appears without them.
            if (note.CanEdit(user))
            {
                this.Actions.Add(new ActionItem()
                {
                    Text = "Edit Note / Task",
                    Icon = "\uF044",
                    Command = this.EditCommand,
                    CommandParameter = note,
                    Tag = note
                });

                // Complete appears only when NeedsFollowup is true and IsComplete is false, and it
                // sits between edit and delete.
                if (note.NeedsFollowup() && !note.IsComplete())
                {
                    this.Actions.Add(new ActionItem()
                    {
                        Text = "Complete Task",
                        Icon = "\uF044",
                        Command = this.CompleteCommand,
                        CommandParameter = note,
                        Tag = note
                    });
                }

                this.Actions.Add(new ActionItem()
                {
                    Text = "Delete Note / Task",
                    Icon = "\uF057",
                    Command = this.DeleteCommand,
                    CommandParameter = note,
                    Tag = note,
                    IsDestructive = true
                });
            }
        }

        protected abstract Task DoEdit(INote note);

        protected abstract Task DoComplete(INote note);

        protected abstract Task DoEmail(string email);

        protected abstract Task DoPhone(string phone);

        protected abstract Task DoDelete(INote note);
    }
}
