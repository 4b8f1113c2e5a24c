/*
 * Edits a product through its own copies of the product's fields, so the item stays unchanged
 * until a save. OnItemChanged fills those copies from the item. SaveItem validates them, writes
 * them back along with the modifying user and time, saves the Product, and then runs the base
 * save. Two BooleanCollections back the taxable and active pickers. Edits to the five field
 * properties set IsModified, which Activated clears on first activation.
 */
using System;
using System.Threading.Tasks;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data.Accounting;
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Xamarin.Essentials;
using DorvaLix.CMS.API.Data;
using Elravan.Mobile.View;
using DorvaLix.Xamarin.Forms;


using System.ComponentModel.DataAnnotations;


namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class ProductEditorModel : ItemViewModelBase<IProduct>
    {
        

        /// <summary>
        /// Choices behind the IsTaxable picker; the property reads and writes this collection's
        /// SelectedItem.
        /// </summary>
        public BooleanCollection IsTaxableOptions { get; } = new BooleanCollection( "Yes - Taxable" , "No - Tax-Exempt") ;
        public BooleanCollection IsActiveOptions { get; } = new BooleanCollection("Active" , "INACTIVE");



        public ProductEditorModel( IProduct product = null) : base(product)
        {
            Title = Properties.Resources.ProductEditor_Title;

        }


        private string _productName;
        [Display( Name = "Product Name" , Prompt = "(enter a product name)"), Required(AllowEmptyStrings = false, ErrorMessage = "Please give the product a name.")]
        [MaxLength(100, ErrorMessage = "Product name must be 100 characters or less")]
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref _productName, value);
            }
        }


        private string _description;
        [Display( Name = "Description" , Prompt = "(enter longer description of product)")  ]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }

        private double? _price;
        [Display(Name = "Price"), DataType(System.ComponentModel.DataAnnotations.DataType.Currency) ]
        public double? Price
        {
            get
            {
                return _price;
            }
            set
            {
                SetProperty(ref _price, value);
            }
        }

        [Display( Name = "Taxable?")]
        [Picker(false, "Name", "Value")]
        public NameValueItem IsTaxable
        {
            get
            {
                // No backing field: the value lives in IsTaxableOptions, and the setter raises the
                // change so that IsModified is set.
                return IsTaxableOptions.SelectedItem;
            }
            set
            {
                IsTaxableOptions.SelectedItem=value;
                OnPropertyChanged();
            }
        }

        [Display(Name = "Active")]
        [Picker(true, "Name", "Value")]
        public NameValueItem IsActive
        {
            get
            {
                return IsActiveOptions.SelectedItem;

            }
            set
            {
                IsActiveOptions.SelectedItem = value;
                OnPropertyChanged();
            }
        }

        protected override void OnItemChanged()
        {
            ProductName = Item?.ProductName;
            Description = Item?.Description;
            Price = Item?.Price;
            // A null item or a null flag defaults both choices to true.
            IsTaxableOptions.SelectedValue = Item?.IsTaxable ?? true;
            IsActiveOptions.SelectedValue = Item?.IsActive ?? true;
            // SelectedValue is set directly, so these notifications refresh bound pickers. They
            // also pass through the override below and set IsModified.
            OnPropertyChanged(nameof(IsTaxable));
            OnPropertyChanged(nameof(IsActive));
            base.OnItemChanged();

        }
        /// <summary>
        /// The base notification runs first; then any change to one of the editable fields marks
        /// the model modified.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null )
        {
            base.OnPropertyChanged(propertyName);
            switch(propertyName)
            {
             case (nameof(ProductName)): 
             case (nameof(Description)): 
             case (nameof(Price)): 
             case (nameof(IsTaxable)): 
                case (nameof(IsActive)):

                    IsModified = true;
                    break;
            }
        }

        public override async Task Activated(object sender = null)
        {
            if (!IsActivated)
            {

                IsActivated = true;

                // The fields are loaded later on the main thread; IsModified is cleared here on
                // first activation.
                MainThread.BeginInvokeOnMainThread(OnItemChanged);

                IsModified = false;
            }

            await Task.CompletedTask;
        }



        protected override async Task SaveItem() 
        {
            var md = new MessageDisplay();
            
            try
            {
                BusyMessage = null;
                CanRetry = false;
                // A missing item throws, is caught below, and is shown as an error.
                if (Item == null)
                {
                    throw new Exception("Product cannot be null");
                }

                // Checks the data annotations, for example an empty ProductName or one over 100
                // characters. On failure it lists the problems and returns before anything is
                // saved or marked busy.
                if( !IsValid( out var results ) )
                {
                    await md.DisplayValidationResults(results, "Please Correct the Following", "Close");
                    return;
                }

                BusyMessage = "Saving Product...";
                IsBusy = true;



                Item.ProductName = ProductName;
                Item.Description = Description;
                Item.Price = Price;  

                // An empty picker selection saves as true, matching the defaults in OnItemChanged.
                Item.IsTaxable = IsTaxable?.Value??true;

                Item.IsActive = IsActive?.Value ?? true;


                Item.ModifyUserId = Database.Current.UserId;
                Item.ModifyDate = DateTimeOffset.Now;

                // The cast throws for an IProduct that is not a Product, and that error is
                // reported by the catch.
                Database.Current.CoreCB.Save((Product)Item);


                // The base save runs only after the store save has succeeded.
                await base.SaveItem();

                IsBusy = false;
             
                
            }
            catch (Exception ex)
            {

                // After an exception IsBusy is cleared before the error is shown.
                IsBusy = false;
                await md.DisplayError(ex);
                
            }
        }
        protected async override Task DoCancel()
        {
            // Cancelling navigates back without writing the edited fields to the item.
            await this.DoNavigateBack();
        }

    }
}
