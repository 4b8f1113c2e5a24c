/*
 * Edits one invoice payment: OnItemChanged copies the payment's date, reference and amount into
 * properties the UI changes, and it is called from the constructor and again whenever the item
 * changes. SaveItem checks the attribute rules, writes the values back, stamps the create or
 * modify user and time, and passes the payment to the owner through CommitPayment. DoCancel
 * reloads the values from the item and calls Owner.CancelPayment.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data.Accounting;

namespace Elravan.API.Models.Accounting
{
    public class InvoiceEditorPaymentViewModel : ViewModelItem<IPayment>
    {
        public InvoiceEditorPaymentViewModel(IInvoiceEditorModel owner, IPayment item, ICommandCreator creator) : base(item, creator)
        {
            Owner = owner;
            // The given item fills the fields now; OnItemChanged runs by itself only on a change.
            OnItemChanged();
        }

        /// <summary>
        /// Receives each commit or cancel, and its Manager supplies the user id used for stamping.
        /// </summary>
        protected IInvoiceEditorModel Owner { get; }

        /// <summary>
        /// Gets/sets a flag indicating the item is being added.
        /// </summary>
        public bool IsAdding
        {
            get => _isAdding;
            set => SetProperty(ref _isAdding, value);
        }
        private bool _isAdding;

        /// <summary>
        /// Gets/sets a flag indicating the item is being edited.
        /// </summary>
        public bool IsEditing
        {
            get => _isEditing;
            set => SetProperty(ref _isEditing, value);
        }
        private bool _isEditing;

        /// <summary>
        /// Gets/sets the payment date.
        /// </summary>
        [Display(Name = "Payment Date")]
        [Required(ErrorMessage = "Please select the payment date")]
        [DataType(DataType.Date)]
        public DateTimeOffset? PaymentDate
        {
            get => _paymentDate;
            set => SetProperty(ref _paymentDate, value);
        }
        private DateTimeOffset? _paymentDate;

        /// <summary>
        /// Gets/sets the reference number.
        /// </summary>
        [Display(Name = "Reference", Prompt = "(enter reference #)")]
        [StringLength(200, ErrorMessage = "Reference must not exceed 200 characters")]
        public string Reference
        {
            get => _reference;
            set => SetProperty(ref _reference, value);
        }
        private string _reference;

        /// <summary>
        /// Gets/sets the payment amount.
        /// </summary>
        [Display(Name = "Amount")]
        [DataType(DataType.Currency)]
        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }
        private double _amount;

        /// <summary>
        /// A null Item gives a null date and reference and an amount of 0, and the null date then
        /// fails the Required rule at save.
        /// </summary>
        protected override void OnItemChanged()
        {
            base.OnItemChanged();
            PaymentDate = Item?.PaymentDate;
            Reference = Item?.Reference;
            // Amount has no Range attribute, so 0 or a negative payment passes validation.
            Amount = Item?.Amount ?? 0;
            // Set last, after the three assignments, so the view model counts as unmodified right
            // after loading.
            IsModified = false;
        }

        protected override async Task SaveItem()
        {
            // A payment without a date is refused, with the reasons as ErrorMessage.
            if (!IsValid(out var results))
            {
                SetError(results);
                return;
            }
            // Values are written to Item only after validation passes and the base save has been
            // awaited.
            await base.SaveItem();
            Item.Reference = Reference;
            Item.PaymentDate = PaymentDate;
            Item.Amount = Amount;
            // IsAdding chooses between the create and modify audit pair, so only one pair is set
            // per save.
            if (IsAdding)
            {
                Item.CreateUserId = Owner.Manager.UserId;
                Item.CreateDate = DateTimeOffset.Now;
            }
            else
            {
                Item.ModifyUserId = Owner.Manager.UserId;
                Item.ModifyDate = DateTimeOffset.Now;
            }
            IsEditing = false;
            Owner.CommitPayment(this);
        }

        /// <summary>
        /// Reloads the fields straight from Item, so edits are discarded, and IsEditing is false
        /// before CancelPayment runs.
        /// </summary>
        protected override async Task DoCancel()
        {
            IsEditing = false;
            Reference = Item.Reference;
            PaymentDate = Item.PaymentDate;
            Amount = Item.Amount;
            Owner.CancelPayment(this);
            await Task.CompletedTask;
        }
    }
}
