/*
 * Edits one invoice line item: the constructor copies the item's description, quantity and amount
 * into properties that the UI changes, and the item is left alone until a save. SaveItem checks
 * the attribute rules, writes the values back, stamps the create or modify user and time, and
 * hands the line to the owning editor through CommitEdit. DoCancel reloads the values from the
 * item and calls Owner.CancelEdit. NeedProductsCommand runs a product-name search through the
 * database manager and puts the results in Products.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Search;

namespace Elravan.API.Models.Accounting
{
    public class InvoiceEditorLineItemViewModel : ViewModelItem<ILineItem>
    {
        /// <summary>
        /// Holds only the products from the latest DoNeedProducts call, because each call empties
        /// it before it searches.
        /// </summary>
        public ObservableCollectionExtended<IProduct> Products { get; } = new ObservableCollectionExtended<IProduct>();
        public InvoiceEditorLineItemViewModel(IInvoiceEditorModel owner, ILineItem item, ICommandCreator creator, IDatabaseManager manager) : base(item, creator)
        {
            Owner = owner;
            Manager = manager;
            // With a null item the fields keep their defaults (null, 0, 0.0), and an amount of 0.0
            // fails the Range rule of at least 0.01.
            if (item != null)
            {
                Description = item.Description;
                Quantity = item.Quantity;
                Amount = item.Amount;
            }
            // The command's string parameter is the product name passed to the search.
            NeedProductsCommand = creator.CreateCommand<string>(async(pn) => await DoNeedProducts(pn));
        }

        /// <summary>
        /// Receives each commit or cancel of this line; SaveItem takes the stamping user id from
        /// Owner.Manager, not from Manager.
        /// </summary>
        protected IInvoiceEditorModel Owner { get; }
        protected IDatabaseManager Manager { get; }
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
        /// Gets/sets the description.
        /// </summary>
        [Display(Name = "Item Description", Prompt = "(enter the description)")]
        [StringLength(200, ErrorMessage = "Description may not exceed 200 characters")]
        [AutoComplete(true, null, null, false, true, ErrorMessage = "Please select a product")]
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        private string _description;

        /// <summary>
        /// Gets/sets the quantity.
        /// </summary>
        [Display(Name = "Quantity", Prompt = "(choose quantity)")]
        [DataType(DataType.Duration)]
        public short Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }
        private short _quantity;

        /// <summary>
        /// Gets/sets the amount.
        /// </summary>
        [Display(Name = "Amount", Prompt = "(per item price)")]
        [DataType(DataType.Currency)]
        [Range(0.01, double.MaxValue, ErrorMessage = "Please enter an amount")]
        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }
        private double _amount;

        /// <summary>
        /// Computed on each read, so no setter raises its change; for Quantity 3 and Amount 2.5 it
        /// gives 7.5, with the short widened to double.
        /// </summary>
        public double Total => Amount * Quantity;

        /// <summary>
        /// Formats in the current culture, so Quantity 3 and Amount 2.5 show as "3 @ " followed by
        /// 2.50 with that culture's currency sign.
        /// </summary>
        public string QuantityAmount => $"{Quantity:N0} @ {Amount:C2}";

        public ICommand NeedProductsCommand { get; }

        protected virtual async Task DoNeedProducts(string productName)
        {
            var options = new ProductOptions()
            {
                FirmGuid = Manager.FirmId ?? Guid.NewGuid(),
                ProductName = productName
            };
            // Emptying before the await means the old results are gone while the search runs, and
            // AddRange fills the collection only when it finishes.
            Products.Clear();
            // The await resumes on the caller's context, so the bound collection changes on the
            // thread that owns it.
            var products = await Manager.Core.FindProductsAsync(options);
            Products.AddRange(products);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Throws away unsaved edits by reloading all three fields from Item, and clears IsEditing
        /// before the owner is told.
        /// </summary>
        protected override async Task DoCancel()
        {
            IsEditing = false;
            Description = Item.Description;
            Quantity = Item.Quantity;
            Amount = Item.Amount;
            Owner.CancelEdit(this);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Validation runs before base.SaveItem, so a refused line neither reaches the base save
        /// nor changes Item.
        /// </summary>
        protected override async Task SaveItem()
        {
            // A line without a product or an amount is refused, with the reasons as ErrorMessage.
            if (!IsValid(out var results))
            {
                SetError(results);
                return;
            }
            await base.SaveItem();
            Item.Description = Description;
            Item.Quantity = Quantity;
            Item.Amount = Amount;
            // IsAdding chooses which audit pair is set, so a new line gets only create stamps and
            // an edited line gets only modify stamps.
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
            // Raised by hand because Total and QuantityAmount have no setters, so bindings pick up
            // the new values only here at save.
            OnPropertyChanged(nameof(Total));
            OnPropertyChanged(nameof(QuantityAmount));
            IsEditing = false;
            Owner.CommitEdit(this);
        }
    }
}
