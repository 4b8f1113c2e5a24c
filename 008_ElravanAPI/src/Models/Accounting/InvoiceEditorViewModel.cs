/*
 * Edits one invoice header for a view, keeping each header field, the line items and the payments
 * as bindable copies that are written back to the header on save. OnItemChanged loads the fields
 * from the wrapped header and wraps each stored line and payment in a child view-model built by
 * reflection. SaveItem reverses that trip, stamps audit data and then calls the base save. New
 * lines and payments show in the visible lists at once but join the header's own lists only
 * through CommitEdit or CommitPayment, or at save. Deletes and commits recompute the totals, and
 * changes to header fields set IsModified.
 */
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using DorvaLix.Core;
using DorvaLix.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elravan.API.Models.Accounting
{
    public class InvoiceEditorViewModel<L, P, I, Y>
        : ViewModelItem<IHeader<L, P>>
        , IInvoiceEditorModel
        where L : ILineItem
        where P : IPayment
        where I : InvoiceEditorLineItemViewModel
        where Y : InvoiceEditorPaymentViewModel
    {
        #region Constructors

        /// <summary>
        /// The creator goes to the base class and is also kept, because child view-models built
        /// later for new or loaded rows need it.
        /// </summary>
        public InvoiceEditorViewModel(IDatabaseManager manager, IHeader<L, P> invoice, ICommandCreator creator, IMessageDisplay messageDisplay)
            : base(invoice, creator)
        {
            Title = Resources.InvoiceEditor_Title;
            Manager = manager;
            CommandCreator = creator;
            MessageDisplay = messageDisplay;

            CopyFromListingCommand = creator.CreateCommand(async () => await CopyFromListing());
            PrintCommand = creator.CreateCommand(async () => await DoPrint());

            AddLineItemCommand = creator.CreateCommand(async () => await AddLineItem());
            EditLineItemCommand = creator.CreateCommand(async (I li) => await EditLineItem(li));
            DeleteLineItemCommand = creator.CreateCommand(async (I li) => await DeleteLineItem(li));

            AddPaymentCommand = creator.CreateCommand(async () => await AddPayment());
            EditPaymentCommand = creator.CreateCommand(async (Y model) => await EditPayment(model));
            DeletePaymentCommand = creator.CreateCommand(async (Y p) => await DeletePayment(p));
        }

        #endregion

        #region Properties

        public IDatabaseManager Manager { get; }

        protected ICommandCreator CommandCreator { get; }
        protected IMessageDisplay MessageDisplay { get; }

        #region Public Common Properties

        [Display(Name = "Invoice Date", Prompt = "(select date of invoice)")]
        [Required]
        [DataType(DataType.Date)]
        public DateTimeOffset InvoiceDate
        {
            get { return _invoiceDate; }
            set { SetProperty(ref _invoiceDate, value); }
        }
        private DateTimeOffset _invoiceDate;

        /// <summary>
        /// MinimumLength is 0, so an empty or null number passes and only a value longer than 50
        /// characters fails.
        /// </summary>
        [Display(Name = "Invoice Number", Prompt = "(your invoice #)")]
        [StringLength(50, MinimumLength = 0, ErrorMessage = "Invoice number must be no longer than 50 characters.")]
        public string InvoiceNumber
        {
            get { return _invoiceNumber; }
            set { SetProperty(ref _invoiceNumber, value); }
        }
        private string _invoiceNumber;

        [Display(Name = "Invoice Type", Prompt = "(select type)")]
        [DorvaLix.Core.DataAnnotations.EnumList(typeof(InvoiceTypes), true, ErrorMessage="Please select an invoice type")]
        public InvoiceTypes InvoiceType
        {
            get { return _invoiceType; }
            set { SetProperty(ref _invoiceType, value); }
        }
        private InvoiceTypes _invoiceType;

        [Display(Name = "Payment Terms", Prompt = "(select terms)")]
        [DorvaLix.Core.DataAnnotations.EnumList(typeof(InvoiceTerms), true, ErrorMessage="Select the payment terms")]
        public InvoiceTerms Terms
        {
            get { return _terms; }
            set { SetProperty(ref _terms, value); }
        }
        private InvoiceTerms _terms;

        #endregion Public Common Properties

        #region Public Billing Properties

        /// <summary>
        /// Setting AllowEmptyStrings to false makes Required reject null, empty and whitespace-only
        /// names, and StringLength caps the name at 200 characters.
        /// </summary>
        [Display(Name = "Company Name", Prompt = "(company name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter a company name")]
        [StringLength(200, MinimumLength = 1, ErrorMessage="Company name must be between 1 and 200 characters")]
        public string CompanyName
        {
            get { return _companyName; }
            set { SetProperty(ref _companyName, value); }
        }
        private string _companyName;

        [Display(Name = "Street Address", Prompt = "(street address)")]
        public string Address1
        {
            get { return _address1; }
            set { SetProperty(ref _address1, value); }
        }
        private string _address1;

        [Display(Name = "Street Address Cont.", Prompt = "(street address, continued)")]
        public string Address2
        {
            get { return _address2; }
            set { SetProperty(ref _address2, value); }
        }
        private string _address2;

        [Display(Name = "City Name", Prompt = "(city name)")]
        public string CityName
        {
            get { return _cityName; }
            set { SetProperty(ref _cityName, value); }
        }
        private string _cityName;

        [Display(Name = "State / Province", Prompt = "(state / province name)")]
        public string StateName
        {
            get { return _stateName; }
            set { SetProperty(ref _stateName, value); }
        }
        private string _stateName;

        [Display(Name = "Country Name", Prompt = "(country name)")]
        public string CountryName
        {
            get { return _countryName; }
            set { SetProperty(ref _countryName, value); }
        }
        private string _countryName;

        [Display(Name = "Postal Code", Prompt = "(zip / postal code)")]
        public string PostalCode
        {
            get { return _postalCode; }
            set { SetProperty(ref _postalCode, value); }
        }
        private string _postalCode;

        [Display(Name = "Phone Number", Prompt = "(main phone number)")]
        [DataType(DataType.PhoneNumber)]
        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }
        private string _phone;

        [Display(Name = "Contact Name", Prompt = "(billing contact name)")]
        public string ContactName
        {
            get { return _contactName; }
            set { SetProperty(ref _contactName, value); }
        }
        private string _contactName;

        [Display(Name = "Contact Email", Prompt = "(billing contact email)")]
        [DataType(DataType.EmailAddress)]
        public string ContactEmail
        {
            get { return _contactEmail; }
            set { SetProperty(ref _contactEmail, value); }
        }
        private string _contactEmail;

        [Display(Name = "PO Number", Prompt = "(customer invoice #)")]
        public string PoNumber
        {
            get { return _poNumber; }
            set { SetProperty(ref _poNumber, value); }
        }
        private string _poNumber;

        #endregion Public Billing Properties

        #region Public Footer Properties

        [Display(Name = "Customer Message", Prompt = "(appears at bottom of invoice)")]
        [DataType(DataType.MultilineText)]
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
        private string _message;

        [Display(Name = "Terms and Conditions", Prompt = "(appears at bottom of invoice)")]
        [DataType(DataType.MultilineText)]
        public string TermsAndConditions
        {
            get { return _termsAndConditions; }
            set { SetProperty(ref _termsAndConditions, value); }
        }
        private string _termsAndConditions;

        #endregion Public Footer Properties

        #region Public Totals Properties

        /// <summary>
        /// Total, Payments and BalanceDue are recomputed by UpdateTotals, so a value set directly
        /// is replaced on the next recalculation. None of them is in the OnPropertyChanged list, so
        /// recalculating never sets IsModified by itself.
        /// </summary>
        public double Total
        {
            get { return _total; }
            set { SetProperty(ref _total, value); }
        }
        private double _total;

        public double Payments
        {
            get { return _payments; }
            set { SetProperty(ref _payments, value); }
        }
        private double _payments;

        public double BalanceDue
        {
            get { return _balanceDue; }
            set { SetProperty(ref _balanceDue, value); }
        }
        private double _balanceDue;

        #endregion Public Totals Properties

        #region Public Child Items

        /// <summary>
        /// Holds row view-models, including new rows not yet committed. The header's own LineItems
        /// list receives them only in CommitEdit or SaveItem.
        /// </summary>
        public ObservableCollectionExtended<I> LineItems
        {
            get { return _lineItems; }
            set { SetProperty(ref _lineItems, value); }
        }
        ObservableCollectionExtended<I> _lineItems = new ObservableCollectionExtended<I>();

        public ObservableCollectionExtended<Y> PaymentList
        {
            get { return _paymentList; }
            set { SetProperty(ref _paymentList, value); }
        }
        ObservableCollectionExtended<Y> _paymentList = new ObservableCollectionExtended<Y>();
        #endregion Public Child Items

        #endregion Properties

        #region Public Methods

        public ICommand CopyFromListingCommand { get; }
        protected virtual async Task CopyFromListing()
        {
            // With a null Item, the guid passed is null and the user-card flag falls back to
            // false.
            var card = await Manager.GetCardAsync(Item?.CardGuid, Item?.IsUserCard ?? false);
            // When no card is found, a message is shown and every field keeps its current value.
            if (card == null)
            {
                await MessageDisplay.DisplayMessage("The e-RED BOOK Listing could not be located.");
                return;
            }
            // Only the company name and address fields are copied. Phone, contact, email and PO
            // number keep what the user entered.
            CompanyName = card.CardName;
            Address1 = card.Address1;
            Address2 = card.Address2;
            CityName = card.CityName;
            StateName = card.StateName;
            CountryName = card.CountryName;
            PostalCode = card.PostalCode;
        }

        public ICommand AddLineItemCommand { get; }
        protected virtual async Task AddLineItem()
        {
            // The new line is built around the current header, then wrapped in a row view-model
            // that gets this editor, so the row can call CommitEdit or CancelEdit on it later.
            var li = (L)Activator.CreateInstance(typeof(L), Item);
            var model = (I)Activator.CreateInstance(typeof(I), this, li, CommandCreator, Manager);

            // IsAdding together with IsEditing marks an open new row. SaveItem skips rows with
            // both flags set, and CancelEdit removes only rows with IsAdding.
            model.Quantity = 1;
            model.IsAdding = true;
            model.IsEditing = true;

            // The row is visible at once, but the header does not hold its line until CommitEdit
            // or a save.
            LineItems.Add(model);
            await EditLineItem(model);
        }

        public ICommand EditLineItemCommand { get; }
        protected virtual async Task EditLineItem(I lineItem)
        {
            // A null row is ignored. Only the editing flag is set here, and the edit itself
            // happens on the row.
            if (lineItem != null)
                lineItem.IsEditing = true;

            await Task.CompletedTask;
        }

        public ICommand DeleteLineItemCommand { get; }
        protected virtual async Task DeleteLineItem(I lineItem)
        {
            // A null row returns before any prompt is shown.
            if (lineItem == null)
                return;

            #region Prompt Delete

            // DisplayAlert returns true for the yes button ("Yes"). Any other answer leaves the
            // item in place.
            const bool DestructiveValue = true;
            var response = await MessageDisplay.DisplayAlert(
                message: $"Are you sure you want to delete '{lineItem.Description}'?",
                title: Resources.InvoiceEditor_DeleteLineItem_Title,
                yesText: "Yes", noText: "No");

            if (response != DestructiveValue)
                return;
            #endregion

            // The row leaves only the visible list. The header keeps the line until SaveItem
            // clears and rebuilds its list from LineItems.
            LineItems.Remove(lineItem);
            // Totals are recomputed from the remaining rows. IsModified is set explicitly because
            // list changes are not in the OnPropertyChanged list.
            UpdateTotals();
            IsModified = true;
        }

        public ICommand AddPaymentCommand { get; }
        protected async Task AddPayment()
        {
            // The payment is built around the header, like a line. Unlike the line row, the
            // payment row's constructor takes no database manager.
            var payment = (P)Activator.CreateInstance(typeof(P), new object[] { Item });
            var model = (Y)Activator.CreateInstance(typeof(Y), this, payment, CommandCreator);

            model.IsAdding = true;
            model.IsEditing = true;

            PaymentList.Add(model);
            await EditPayment(model);
        }
        public ICommand EditPaymentCommand { get; }
        protected virtual async Task EditPayment(Y payment)
        {
            if (payment != null)
                payment.IsEditing = true;

            await Task.CompletedTask;
        }

        public ICommand DeletePaymentCommand { get; }
        protected virtual async Task DeletePayment(Y payment)
        {
            if (payment == null)
                return;

            #region Prompt Delete

            const bool DestructiveValue = true;
            // The amount is formatted as currency with two decimals in the current culture, and
            // the date as month/day/year.
            var response = await MessageDisplay.DisplayAlert(
                message: $"Are you sure you want to delete the payment of {payment.Amount:C2} on {payment.PaymentDate:MM/dd/yyyy}?",
                title: Resources.InvoiceEditor_DeletePayment_Title,
                yesText: "Yes", noText: "No");

            if (response != DestructiveValue)
                return;
            #endregion

            PaymentList.Remove(payment);
            UpdateTotals();
            IsModified = true;
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void OnItemChanged()
        {
            // When the editor is not activated, the method returns before the base handler too, so
            // nothing is loaded and the base class sees no change.
            if (!IsActivated)
                return;

            // Update the model from the item
            if (Item != null)
            {
                // With a null Item, the fields and lists keep their current contents, but the base
                // handler still runs.
                InvoiceDate = Item.InvoiceDate;
                InvoiceNumber = Item.InvoiceNumber;
                InvoiceType = Item.InvoiceType;
                Terms = Item.Terms;
                CompanyName = Item.CompanyName;
                Address1 = Item.Address1;
                Address2 = Item.Address2;
                CityName = Item.CityName;
                StateName = Item.StateName;
                CountryName = Item.CountryName;
                PostalCode = Item.PostalCode;
                Phone = Item.Phone;
                ContactName = Item.ContactName;
                ContactEmail = Item.ContactEmail;
                PoNumber = Item.PoNumber;
                Message = Item.Message;
                TermsAndConditions = Item.TermsAndConditions;

                // Rebuild the sublists from the item
                if (LineItems.Count > 0)
                {
                    LineItems.Clear();
                }
                foreach (var li in Item.LineItems)
                {
                    var model = (I)Activator.CreateInstance(typeof(I), this, li, CommandCreator, Manager);
                    LineItems.Add(model);
                }
                if (PaymentList.Count > 0)
                {
                    PaymentList.Clear();
                }
                foreach (var li in Item.Payments)
                {
                    var model = (Y)Activator.CreateInstance(typeof(Y), this, li, CommandCreator);
                    PaymentList.Add(model);
                }
                // Totals are computed after both lists are rebuilt. LineItems is announced so
                // bindings refresh even though the collection instance is unchanged, and since it
                // is not in the modified list, that does not set IsModified.
                UpdateTotals();
                OnPropertyChanged(nameof(LineItems));
            }

            // Call our base handler
            base.OnItemChanged();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only the listed header fields set IsModified. Totals, the child lists and any other
            // property pass through to the base handler alone.
            switch (propertyName)
            {
                case nameof(CompanyName):
                case nameof(Address1):
                case nameof(Address2):
                case nameof(CityName):
                case nameof(StateName):
                case nameof(CountryName):
                case nameof(PostalCode):
                case nameof(InvoiceType):
                case nameof(InvoiceNumber):
                case nameof(InvoiceDate):
                case nameof(PoNumber):
                case nameof(Terms):
                case nameof(Phone):
                case nameof(ContactName):
                case nameof(ContactEmail):
                case nameof(Message):
                case nameof(TermsAndConditions):
                    IsModified = true;
                    break;
            }
        }

        /// <summary>
        /// Only a new row's line is added to the header, and it must be of type L or the cast
        /// throws. Both new and edited rows set IsModified and recompute totals.
        /// </summary>
        public void CommitEdit(InvoiceEditorLineItemViewModel item)
        {
            if (item.IsAdding)
            {
                Item.LineItems.Add((L)item.Item);
            }

            IsModified = true;
            UpdateTotals();
        }
        /// <summary>
        /// A new row that is cancelled is dropped from the visible list, and the header never held
        /// it. Existing rows stay in place, and the argument must be of type I.
        /// </summary>
        public void CancelEdit(InvoiceEditorLineItemViewModel item)
        {
            if (item.IsAdding)
            {
                LineItems.Remove((I)item);
            }
        }

        /// <summary>
        /// Mirrors CommitEdit for payments: only a new payment's item joins the header, and it must
        /// be of type P.
        /// </summary>
        public void CommitPayment(InvoiceEditorPaymentViewModel payment)
        {
            if (payment.IsAdding)
            {
                Item.Payments.Add((P)payment.Item);
            }

            IsModified = true;
            UpdateTotals();
        }
        public void CancelPayment(InvoiceEditorPaymentViewModel payment)
        {
            if (payment.IsAdding)
            {
                PaymentList.Remove((Y)payment);
            }
        }

        /// <summary>
        /// Sums every visible row, including open new ones. For example, line totals 100 and 50.5
        /// with one payment of 40 give Total 150.5, Payments 40 and BalanceDue 110.5. An
        /// overpayment leaves a negative balance.
        /// </summary>
        protected virtual void UpdateTotals()
        {
            var total = 0d;
            var payments = 0d;
            foreach (var li in LineItems)
                total += li.Total;

            foreach (var p in PaymentList)
                payments += p.Amount;

            Total = total;
            Payments = payments;
            BalanceDue = total - payments;
        }

        public ICommand PrintCommand { get; }
        protected virtual async Task DoPrint()
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Returns null here, so any caller must treat null as meaning no document.
        /// </summary>
        protected virtual async Task<byte[]> CreateTemplateAsPdf()
        {
            await Task.CompletedTask;
            return null;
        }

        protected override async Task SaveItem()
        {
            // A create date still at its default marks a header never saved. Only that first save
            // stamps the create date and user, and later saves leave them alone.
            if (Item.CreateDate == default(System.DateTimeOffset))
            {
                Item.CreateDate = DateTimeOffset.Now;
                Item.CreateUserId = Manager.UserId;
            }
            // Every header field is copied back from the editor, since edits so far touched only
            // the view-model's copies.
            Item.InvoiceDate = InvoiceDate;
            Item.InvoiceNumber = InvoiceNumber;
            Item.InvoiceType = InvoiceType;
            Item.Terms = Terms;

            Item.CompanyName = CompanyName;
            Item.Address1 = Address1;
            Item.Address2 = Address2;
            Item.CityName = CityName;
            Item.StateName = StateName;
            Item.CountryName = CountryName;
            Item.PostalCode = PostalCode;
            Item.Phone = Phone;
            Item.ContactName = ContactName;
            Item.ContactEmail = ContactEmail;
            Item.PoNumber = PoNumber;

            Item.Message = Message;
            Item.TermsAndConditions = TermsAndConditions;

            // Clearing and rebuilding the header's list lets deletions made in the visible list
            // reach the header, and the stored order follows the visible order.
            Item.LineItems.Clear();
            // A new line still open (never saved, or refused) is not stored with the invoice.
            foreach (var li in LineItems.Where(li => !(li.IsAdding && li.IsEditing)))
                Item.LineItems.Add((L)li.Item);

            Item.Payments.Clear();
            // Nor is a new payment still open (never saved, or refused).
            foreach (var p in PaymentList.Where(p => !(p.IsAdding && p.IsEditing)))
                Item.Payments.Add((P)p.Item);

            // The modify stamps are set on every save, before the base save, so the persisted
            // header carries them.
            Item.ModifyUserId = Manager.UserId;
            Item.ModifyDate = DateTimeOffset.Now;

            // The base save runs last so it sees the fully populated header.
            await base.SaveItem();
        }
        #endregion Protected Methods
    }
}
