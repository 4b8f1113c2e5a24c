/*
 * Contacts list view model that pages contact search results into Contacts and keeps them in step
 * with database changes to documents whose IDs start with "Contact". GetItems loads one page per
 * call using ContactOptions, which a SearchText or Ordering change resets to the first page. A
 * version counter drops results from a load superseded by a newer full reload. DocumentChanged
 * applies single-document updates to the list on the main thread.
 */
using System;
using Elravan.Mobile.Properties;
using Elravan.API.Data;
using System.Threading.Tasks;
using Elravan.Couchbase;
using System.Linq;
using System.ComponentModel;
using Elravan.API.Search;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private
{
    public class ContactsModel : NotesContactsModel
    {
        public ContactsModel() : base(null, new string[] { "Contact" })
        {
            Title = Resources.Contacts_Title;
            IsFilterShown = true;
            // Without a signed-in user the firm GUID falls back to a fresh random value; pages
            // hold 15 contacts, sorted by name.
            ContactOptions = new ContactSearchOptions() { UserId = Database.Current.UserId, OwnerFirmGuid = Database.Current.User?.FirmGuid ?? Guid.NewGuid(), PageSize = 15, Ordering = ContactOrderings.ByName };
            ContactOptions.PropertyChanged += ContactOptions_PropertyChanged;
        }

        public ContactSearchOptions ContactOptions { get; }

        /// <summary>
        /// Incremented on each full reload and compared once the search returns.
        /// </summary>
        private int loadVersion;

        protected override bool CanEditContact(IContact contact)
        {
            if (contact == null) return false;
            return contact.CanEdit(Database.Current.User);
        }

        protected override async Task GetItems(bool clearAll = true, bool insertNotAppend = false)
        {
            try
            {
                IsBusy = true;
                // Appending loads reuse the current version; a full reload bumps it. For example,
                // two quick search edits start versions 1 and 2, so when version 1's results
                // arrive they are discarded.
                int version = clearAll ? ++loadVersion : loadVersion;
                if (clearAll)
                {
                    Contacts.Clear();
                    ContactOptions.PageIndex = 0;
                }

                int itemCount = 0;
                var found = await Database.Current.Core.FindContactsAsync(ContactOptions);
                if (version != loadVersion) return;
                foreach (IContact con in found)
                {
                    Contacts.Add(con);
                    itemCount++;
                }

                HasItems = Contacts.Count > 0;
                ContactOptions.PageIndex++;
                // A full page implies more may exist: with PageSize 15, 15 results set
                // HasMoreItems true and 9 set it false.
                HasMoreItems = itemCount >= ContactOptions.PageSize;
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                SetError(e);
            }
        }

        private void ContactOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes before activation are ignored; any property other than SearchText or
            // Ordering, including PageIndex set by GetItems, triggers no reload.
            if (!IsActivated) return;
            switch (e.PropertyName)
            {
                case "SearchText":
                case "Ordering":
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await GetItems();
                    });
                    break;
            }
        }

        protected override void DocumentChanged(string documentId)
        {
            // The segment after the first '~' must parse as a GUID, otherwise Guid.Parse or the
            // array index throws.
            string[] elements = documentId.Split(new char[] { '~' });
            Guid rowId = Guid.Parse(elements[1]);
            // Database reads are made on the calling thread; the collection is searched and
            // edited on the main thread.
            Couchbase.Data.Contact contactInDb = Database.Current.CoreCB.Get<Couchbase.Data.Contact>(documentId);
            bool isDeleted = Database.Current.CoreCB.IsDeleted(documentId);

            MainThread.BeginInvokeOnMainThread
            (
                () =>
                {
                    IContact contactInList = Contacts.FirstOrDefault((n) => n.RowId == rowId);
                    if (contactInList != null)
                    {
                        if (contactInDb == null || isDeleted)
                        {
                            Contacts.Remove(contactInList);
                            return;
                        }
                        // Replaced in place, so an updated contact keeps its position; new
                        // contacts below are appended at the end regardless of Ordering.
                        Contacts[Contacts.IndexOf(contactInList)] = contactInDb;
                    }
                    else
                    {
                        if (contactInDb != null)
                        {
                            Contacts.Add(contactInDb);
                        }
                    }
                }
            );
        }
    }
}
