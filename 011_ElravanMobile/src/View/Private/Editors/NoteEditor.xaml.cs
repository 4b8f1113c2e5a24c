/*
 * Edits one note by binding a NoteEditorModel built from it and chaining focus from text through
 * both dates to contact. The model is activated on each appearance, and after a save the note is
 * added to an optional caller list unless that list already holds a note with the same RowId.
 */
using System.Linq;
using System.Collections.Generic;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.Editors;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Editors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoteEditor : DialogPage
    {
        /// <summary>
        /// Stays null when the caller passes no list; saved notes are then not added anywhere.
        /// </summary>
        private readonly IList<INote> _noteListToSync;

        public NoteEditor(INote note, IList<INote> notesListToSync = null) : base(true)
        {
            InitializeComponent();

            _noteListToSync = notesListToSync;
            
            var model = new NoteEditorModel(note);
            model.ItemSaved += Model_ItemSaved;
            BindingContext = model;

            NoteText.NextView = NoteDate;
            NoteDate.NextView = FollowUpDate;
            FollowUpDate.NextView = Contact;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Awaited on every appearance, so activation repeats whenever the dialog returns to
            // view.
            await ((NoteEditorModel)BindingContext).Activated();
        }

        private void Model_ItemSaved(object sender, INote note)
        {
            if (_noteListToSync == null)
                return;
            
            // Matched by RowId: the list may already hold the stored copy of the note.
            if (!_noteListToSync.Any(n => n.RowId == note.RowId))
            {
                _noteListToSync.Add(note);
            }
        }
    }
}
