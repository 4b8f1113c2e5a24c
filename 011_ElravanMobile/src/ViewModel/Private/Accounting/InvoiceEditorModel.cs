using System;
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Elravan.Mobile.View.Private;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    /// <summary>
    /// Mobile invoice editor that persists the header to the local document database after the base
    /// save and shows the printout as a modal PDF preview.
    /// </summary>
    public class InvoiceEditorModel : InvoiceEditorViewModel<LineItem, Payment, InvoiceEditorLineItemModel, InvoiceEditorPaymentModel>
    {
        bool _isWide=true;
        protected Guid? ListingId { get; }
        public InvoiceEditorModel(IHeader<LineItem,Payment> invoice,Guid? listingId) : base(Database.Current, invoice,new CommandCreator(),new MessageDisplay())
        {
            ListingId = listingId;
            IsModal = true;
            // The handler stays attached for the life of this model; nothing here detaches it.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        /// <summary>
        /// Starts true and is only ever cleared here, so turning back to landscape leaves the
        /// narrow layout in place.
        /// </summary>
        public bool IsWide {
            get=>_isWide;
            set => SetProperty(ref _isWide, value);
        }

        public override async Task Activated(object sender = null)
        {
            await base.Activated(sender);
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Only phones in portrait switch the wide layout off; tablets and other orientations
            // leave IsWide as it is.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                if (e.DisplayInfo.Orientation == DisplayOrientation.Portrait)
                {
                    IsWide = false;
                }
            }
        }

        protected override async Task SaveItem()
        {
            try
            {
                await base.SaveItem();
                // Only a Header item is written to the document store; other IHeader
                // implementations are saved by the base only.
                if (Item is Header head)
                {
                    ((Database)Manager).CoreCB.Save(head);
                }
                // Navigation back happens only when both saves succeed; on failure the error is
                // shown and the editor stays open.
                await this.DoNavigateBack();
            }
            catch (Exception ex)
            {
                await MessageDisplay.DisplayError(ex, "Invoice Save", "Ok");
            }
        }

        protected override async Task DoCancel()
        {
            await this.DoNavigateBack();
        }

        protected override async Task DoPrint()
        {
            var result = new EBookResultsPdf(await CreateTemplateAsPdf(), Item.InvoiceTypeName());
            await FrameModel.Current.Navigation.PushModalAsync(result);
        }
    }
}
