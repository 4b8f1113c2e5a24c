using System.Linq;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.Editors;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Editors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactEditor : DialogPage
    {
        private readonly IList<IContact> _listToSync;

        public ContactEditor(IContact contact, IList<IContact> contactListToSync = null) : base(isModal: true)
        {
            InitializeComponent();

            _listToSync = contactListToSync;

            ContactEditorModel model = new ContactEditorModel(contact);
            model.ItemSaved += _model_ItemSaved;
            BindingContext = model;

            // The cast yields null when the notes cell does not host an Entry, and then the taller
            // layout is skipped.
            Entry notes = Notes.InputControl as Entry;
            if (notes != null)
            {
                // Makes the notes box taller than the other fields, with its text and label pinned
                // to the top.
                notes.HeightRequest = 150;
                notes.VerticalTextAlignment = TextAlignment.Start;
                Notes.Label.VerticalTextAlignment = TextAlignment.Start;
            }
        }

        /// <summary>
        /// Adds a saved contact to the caller's list only once, matched by RowId, so a contact (or
        /// its stored copy) already in the list is left where it is. With no list supplied, saving
        /// changes nothing here.
        /// </summary>
        private void _model_ItemSaved(object sender, IContact contact)
        {
            if (_listToSync != null && !_listToSync.Any(c => c.RowId == contact.RowId))
            {
                _listToSync.Add(contact);
            }
        }
    }
}
