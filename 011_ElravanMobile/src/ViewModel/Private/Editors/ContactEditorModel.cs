using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.Mobile.Properties;
using System;
using System.ComponentModel.DataAnnotations;
using Database = Elravan.Couchbase.Database;

namespace Elravan.Mobile.ViewModel.Private.Editors
{
    /// <summary>
    /// Editor for a single contact: copies the item's fields into bindable properties, validates
    /// them and writes them back when saved.
    /// </summary>
    public class ContactEditorModel : ItemViewModelBase<IContact>
    {
        public ContactEditorModel(IContact contact) : base(contact)
        {
            Title = Resources.ContactEditor_Title;

            // The base stores the item without loading it into the fields.
            OnItemChanged();
        }

        /// <summary>
        /// Bindable notification that the contact name value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Contact Name", Prompt = "(enter the contact's name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Contact name is required.")]
        public string ContactName
        {
            get => _contactName;
            set => SetProperty(ref _contactName, value);
        } private string _contactName;


        /// <summary>
        /// Bindable notification that the Title value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Work Title", Prompt = "(enter work title)")]
        public string ContactTitle
        {
            get => _title;
            set => SetProperty(ref _title, value);
        } private string _title;


        /// <summary>
        /// Bindable notification that the email value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Email", Prompt = "(enter email address)")]
        [DisplayFormat(ConvertEmptyStringToNull = true)]
        [DorvaLix.Core.DataAnnotations.EmailAddressExtendedAttribute(false)]
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        } private string _email;


        /// <summary>
        /// Bindable notification that the Phone value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Main Phone", Prompt = "(enter main phone)")]
        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        } private string _phone;


        /// <summary>
        /// Bindable notification that the mobile phone value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Mobile Phone", Prompt = "(enter mobile phone)")]
        public string MobilePhone
        {
            get => _mobilePhone;
            set => SetProperty(ref _mobilePhone, value);
        } private string _mobilePhone;


        /// <summary>
        /// Bindable notification that the other phone value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Alternate Phone", Prompt = "(enter alternate phone)")]
        public string OtherPhone
        {
            get => _otherPhone;
            set => SetProperty(ref _otherPhone, value);
        } private string _otherPhone;


        /// <summary>
        /// Bindable notification that the Fax value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Fax", Prompt = "(enter fax)")]
        public string Fax
        {
            get => _fax;
            set => SetProperty(ref _fax, value);
        } private string _fax;


        /// <summary>
        /// Bindable notification that the Note value has changed
        /// </summary>
        /// <remarks>
        /// Including an event argument with this notification is optional.
        /// </remarks>
        [Display(Name = "Comments", Prompt = "(enter comments - optional)")]
        public string Note
        {
            get => _note;
            set => SetProperty(ref _note, value);
        } private string _note;

        /// <summary>
        /// The base call runs first so bindings see the new value before the editor is flagged as
        /// modified.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Any change to the display properties should mark the item as changed
            switch (propertyName)
            {
                case nameof(ContactName):
                case nameof(ContactTitle):
                case nameof(Email):
                case nameof(Phone):
                case nameof(MobilePhone):
                case nameof(OtherPhone):
                case nameof(Fax):
                case nameof(Note):
                    IsModified = true;
                    break;
            }
        }

        /// <summary>
        /// Fields are copied before base.OnItemChanged so the base class can clear the modified
        /// flag these assignments raised; a null Item clears every field.
        /// </summary>
        protected override void OnItemChanged()
        {
            ContactName = Item?.ContactName;
            ContactTitle = Item?.Title;
            Email = Item?.Email;
            Phone = Item?.Phone;
            MobilePhone = Item?.MobilePhone;
            OtherPhone = Item?.OtherPhone;
            Fax = Item?.Fax;
            Note = Item?.Note;

            base.OnItemChanged();
        }

        protected override async Task SaveItem()
        {
            var cb = new DorvaLix.Xamarin.Forms.Model.MessageDisplay();
            try
            {
                BusyMessage = null;
                CanRetry = false;
                // A null item is reported through the catch below rather than saving nothing
                // silently.
                if (Item == null) throw new Exception("Contact cannot be null");

                // Validate the editor
                if (!IsValid(out var results))
                {
                    await cb.DisplayValidationResults(results, "Please Correct the Following");
                    return;
                }

                BusyMessage = "Saving Contact...";
                IsBusy = true;

                // Save contact changes
                Item.ContactName = ContactName;
                Item.Title = ContactTitle;
                Item.Email = Email;
                Item.Phone = Phone;
                Item.MobilePhone = MobilePhone;
                Item.OtherPhone = OtherPhone;
                Item.Fax = Fax;
                Item.Note = Note;

                Item.ModifyDate = DateTimeOffset.Now;
                Item.ModifyUserId = Database.Current.UserId;

                // Only a Couchbase Contact is stored here; the cast gives null for any other
                // IContact implementation.
                Database.Current.CoreCB.Save(Item as Couchbase.Data.Contact);

                await base.SaveItem();
                // IsBusy is cleared here on success; on failure it is cleared before the error is
                // shown.
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                await cb.DisplayError(e);
            }
        }
    }
}
