/*
 * Supplies the platform actions behind a contact's action menu: composing an email, dialing a
 * phone number, opening the contact editor modally, and deleting the contact after confirmation.
 * Every action first hides the actions menu.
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
    public class ContactActionsModel : ContactActionsViewModel
    {
        #region Constructors
        public ContactActionsModel()
            : base(new CommandCreator())
        {
        }
        #endregion Constructors


        #region Methods

        protected override async Task DoEmail(string email)
        {
            AreActionsDisplayed = false;
            await Email.ComposeAsync("e-RED BOOK Message", "", email);
        }

        protected override async Task DoPhone(string phone)
        {
            AreActionsDisplayed = false;
            PhoneDialer.Open(phone);
            await Task.CompletedTask;
        }

        protected override async Task DoEdit(IContact contact)
        {
            AreActionsDisplayed = false;
            var contactEditorModel = new ContactEditor(contact, null);
            await FrameModel.Current.Navigation.PushModalAsync(contactEditorModel);
        }

        protected override async Task DoDelete(IContact contact)
        {
            AreActionsDisplayed = false;

            if (contact == null)
            {
                return;
            }

            // Only an explicit true from the dialog proceeds; any other answer leaves the contact
            // in place.
            if (!(await new MessageDisplay().DisplayAlert($"Are you sure you want to delete {contact.ContactName}?", "Delete Contact", "YES", "No") == true))
            {
                return;
            }

            // The cast requires the Couchbase Contact type; any other IContact implementation
            // makes it throw.
            Database.Current.CoreCB.Delete((Contact)contact);
        }

        #endregion Methods
    }
}
