/*
 * Implements a note's action menu: editing in a modal NoteEditor, marking the note complete for
 * the current user and saving it, emailing its text, dialing a phone number, and deleting it after
 * confirmation. Edit, complete and delete hide the menu first; email and phone leave it as it is.
 */
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Models;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;
using Elravan.Mobile.View.Private.Editors;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.Controls
{
    public class NotesTasksActionsModel : NotesTasksActionsViewModel
    {
        #region Constructors

        public NotesTasksActionsModel()
            : base(new CommandCreator())
        {
        }

        #endregion Constructors


        #region Methods

        protected override async Task DoEdit(INote note)
        {
            AreActionsDisplayed = false;

            var noteEditorModel = new NoteEditor(note, null);
            await FrameModel.Current.Navigation.PushModalAsync(noteEditorModel);
        }

        protected override async Task DoComplete(INote note)
        {
            AreActionsDisplayed = false;

            // Completion is recorded on the note itself and then persisted; the cast to Note
            // requires that concrete type.
            note.MarkComplete(Database.Current.User);

            Database.Current.CoreCB.Save((Note)note);

            await Task.CompletedTask;
        }

        protected override async Task DoEmail(string email)
        {
            // The body is the text of the currently selected note, not of a note passed in.
            await Email.ComposeAsync("A Note from the e-RED BOOK", SelectedItem.NoteText, email);
        }

        protected override async Task DoPhone(string phone)
        {
            PhoneDialer.Open(phone);
            await Task.CompletedTask;
        }

        protected override async Task DoDelete(INote note)
        {
            AreActionsDisplayed = false;

            if (note == null)
            {
                return;
            }

            // Anything but an explicit true from the dialog cancels the deletion.
            if (!(await new MessageDisplay().DisplayAlert("Are you sure you want to delete the selected note?", "Delete Note / Task", "YES", "No") == true))
            {
                return;
            }

            Database.Current.CoreCB.Delete((Note)note);
        }

        #endregion Methods
    }
}
