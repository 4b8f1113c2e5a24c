/*
 * Edits a firm's invoice settings through a view model. OnItemChanged copies the loaded item's
 * values into bindable fields, and the user edits those fields. SaveItem then writes them back
 * onto the existing item, or onto a new one on a first save, before handing off to the base save.
 * Editing RemitToAddress keeps RemitToAddressSingleLine in step through OnPropertyChanged.
 * Subclasses supply SelectLogo, which SelectLogoCommand invokes.
 */
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data.Accounting;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elravan.API.Models.Accounting
{
    public abstract class InvoiceSettingsViewModel<I> : ViewModelItem<I> where I : IInvoiceSettings, new()
    {
        protected InvoiceSettingsViewModel(I item, Guid userId, Guid firmGuid, ICommandCreator creator, IMessageDisplay messageDisplay) : base(item, creator)
        {
            Title = Resources.InvoiceSettings_Title;
            UserId = userId;
            FirmGuid = firmGuid;
            MessageDisplay = messageDisplay;
            // A firm with no settings yet saves a new record (SaveItem), so Save is open with no
            // item too.
            HasItem = true;

            // The command awaits the subclass's SelectLogo. How the chosen image reaches Logo is
            // left to that implementation.
            SelectLogoCommand = creator.CreateCommand(async () => await SelectLogo());
        }

        protected Guid UserId { get; }
        protected Guid FirmGuid { get; }
        protected IMessageDisplay MessageDisplay { get; }

        #region Business properties

        private string _remitToAddress;
        [Display(Name = "Remit to Address", Prompt = "(enter the address to have payment sent to)")]
        [DataType(DataType.MultilineText)]
        public string RemitToAddress { get { return _remitToAddress; } set { SetProperty(ref _remitToAddress, value); } }

        private string _remitToAddressSingleLine;
        [Display(Name = "Remit to Address (one line only)")]
        public string RemitToAddressSingleLine { get { return _remitToAddressSingleLine; } set { SetProperty(ref _remitToAddressSingleLine, value); } }

        private string _businessPhone;
        [Display(Name = "Business Phone")]
        [DataType(DataType.PhoneNumber)]
        public string BusinessPhone { get { return _businessPhone; } set { SetProperty(ref _businessPhone, value); } }

        private string _businessFax;
        [Display(Name = "Business Fax")]
        [DataType(DataType.PhoneNumber)]
        public string BusinessFax { get { return _businessFax; } set { SetProperty(ref _businessFax, value); } }

        private string _customerMessage;
        [Display(Name = "Customer Message", Prompt = "Optional. This message appears at the bottom of the invoice; e.g., Thank you for your business")]
        [DataType(DataType.MultilineText)]
        public string CustomerMessage { get { return _customerMessage; } set { SetProperty(ref _customerMessage, value); } }

        private string _termsAndConditions;
        [Display(Name = "Terms and Conditions", Prompt = "Optional. Spell out your terms and conditions - appears at the bottom of the invoice")]
        [DataType(DataType.MultilineText)]
        public string TermsAndConditions { get { return _termsAndConditions; } set { SetProperty(ref _termsAndConditions, value); } }

        private byte[] _logo;
        [Display(Name = "Your Logo", Prompt = "(upload your logo)")]
        [DataType(DataType.ImageUrl)]
        public byte[] Logo { get { return _logo; } set { SetProperty(ref _logo, value); } }

        private PaymentAcceptanceTypes _paymentsAccepted;
        [Display(Name = "Accepted Payment Types")]
        [DorvaLix.Core.DataAnnotations.EnumList(typeof(PaymentAcceptanceTypes), false)]
        public PaymentAcceptanceTypes PaymentsAccepted { get { return _paymentsAccepted; } set { SetProperty(ref _paymentsAccepted, value); } }

        private InvoiceTerms _defaultTerms;
        [Display(Name = "Default Payment Terms")]
        [DorvaLix.Core.DataAnnotations.EnumList(typeof(InvoiceTerms), false)]
        public InvoiceTerms DefaultTerms { get { return _defaultTerms; } set { SetProperty(ref _defaultTerms, value); } }
        #endregion


        public ICommand SelectLogoCommand { get; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only RemitToAddress has follow-up work. Every other property name needs nothing
            // beyond the base call.
            switch (propertyName)
            {
                case nameof(RemitToAddress): HandleAddressChange(); break;
            }
        }


        /// <summary>
        /// Flattens the multi-line address by deleting line breaks. For "12 Main St\r\nSpringfield"
        /// the result is "12 Main StSpringfield": no space or comma is inserted, so the parts run
        /// together. Environment.NewLine is removed first, then any lone \r or \n that is left.
        /// </summary>
        protected virtual void HandleAddressChange()
        {
            // Blank or whitespace-only input clears the single-line copy rather than leaving an
            // old value behind.
            if (string.IsNullOrWhiteSpace(RemitToAddress))
            {
                RemitToAddressSingleLine = null;
                return;
            }

            StringBuilder addr = new StringBuilder(RemitToAddress);
            addr.Replace(Environment.NewLine, string.Empty);
            addr.Replace("\r", string.Empty);
            addr.Replace("\n", string.Empty);

            // This overwrites anything typed into RemitToAddressSingleLine by hand.
            RemitToAddressSingleLine = addr.ToString();
        }

        protected override void OnItemChanged()
        {
            base.OnItemChanged();

            // With no Item, each text field becomes null and the two enums take their default
            // value.
            RemitToAddress = Item?.RemitToAddress;
            // Setting RemitToAddress on the line above runs HandleAddressChange, which fills the
            // single line from it. This line then replaces that result with the stored single-line
            // value, so on load the saved text wins over the derived one.
            RemitToAddressSingleLine = Item?.RemitToAddressSingleLine;
            BusinessPhone = Item?.BusinessPhone;
            BusinessFax = Item?.BusinessFax;
            CustomerMessage = Item?.CustomerMessage;
            TermsAndConditions = Item?.TermsAndConditions;
            Logo = Item?.Logo;
            PaymentsAccepted = Item?.PaymentsAccepted ?? default;
            DefaultTerms = Item?.DefaultTerms ?? default;

            // Resets the modified flag after the loads above, so values just read from the item do
            // not count as user edits. HasItem stays true even when Item is null.
            IsModified = false;
            HasItem = true;
        }

        protected override async Task SaveItem()
        {
            var item = Item;
            // A new record gets the firm, the creation time and the creating user, and its modify
            // fields are left unset.
            if (item == null)
            {
                //create
                item = new I { FirmGuid = FirmGuid, CreateDate = DateTimeOffset.Now, CreateUserId = UserId };
            }
            else
            {
                //update
                item.ModifyUserId = UserId;
                // DateTimeOffset.Now stamps the local time with the machine's offset.
                item.ModifyDate = DateTimeOffset.Now;
            }

            // Values are written onto the item before it becomes Item (setting Item reloads the
            // fields from it) and before base.SaveItem runs, so the base save sees the edited values.
            item.RemitToAddress = RemitToAddress;
            item.RemitToAddressSingleLine = RemitToAddressSingleLine;
            item.BusinessPhone = BusinessPhone;
            item.BusinessFax = BusinessFax;
            item.CustomerMessage = CustomerMessage;
            item.TermsAndConditions = TermsAndConditions;
            item.Logo = Logo;
            item.PaymentsAccepted = PaymentsAccepted;
            item.DefaultTerms = DefaultTerms;
            Item = item;

            // In the create case, Item is no longer null by the time the base save runs.
            await base.SaveItem();
        }

        protected abstract Task SelectLogo();
    }
}
