using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Elravan.Mobile.View.Private;
using SkiaSharp;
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
            // The handler stays attached until the editor closes.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        /// <summary>
        /// Starts true; a phone turned to portrait clears it and turned back sets it again.
        /// </summary>
        public bool IsWide {
            get=>_isWide;
            set => SetProperty(ref _isWide, value);
        }

        public override async Task Activated(object sender = null)
        {
            var isFirst = !IsActivated;
            await base.Activated(sender);
            if (!isFirst)
                return;
            // On the first showing a new invoice for the listing is made, linked to it (CardGuid)
            // with the firm's settings and the listing's address; a given invoice fills the fields.
            if (Item == null && ListingId != null)
                Item = await IHeaderExtensions.CreateInvoiceAsync<Header>(Manager, Manager.FirmId.GetValueOrDefault(), ListingId.Value);
            else
                OnItemChanged();
            IsModified = false;
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Only phones switch the wide layout: off in portrait, on again otherwise; tablets
            // leave IsWide as it is.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                IsWide = e.DisplayInfo.Orientation != DisplayOrientation.Portrait;
            }
        }

        protected override async Task SaveItem()
        {
            try
            {
                if (!IsValid(out var results))
                {
                    await MessageDisplay.DisplayValidationResults(results, "Please Correct the Following");
                    return;
                }
                await base.SaveItem();
                // Only a Header item is written to the document store; other IHeader
                // implementations are saved by the base only.
                if (Item is Header head)
                {
                    ((Database)Manager).CoreCB.Save(head);
                }
                // Navigation back happens only when both saves succeed; on failure the error is
                // shown and the editor stays open.
                DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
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
            // "Stay Here" keeps the editor open, and with it the handler.
            if (!FrameModel.Current.Navigation.ModalStack.Any(p => p.BindingContext == this))
                DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
        }

        protected override async Task DoPrint()
        {
            var result = new EBookResultsPdf(await CreateTemplateAsPdf(), Item.InvoiceTypeName());
            await FrameModel.Current.Navigation.PushModalAsync(result);
        }

        /// <summary>
        /// The invoice as it stands in the editor, on one letter-size PDF page: the firm's logo and
        /// remit-to address (invoice settings), bill-to, line items, payments and totals.
        /// </summary>
        protected override async Task<byte[]> CreateTemplateAsPdf()
        {
            var settings = await Manager.Core.GetInvoiceSettingsAsync(Item.OwnerFirmId);
            using (var stream = new MemoryStream())
            {
                using (var document = SKDocument.CreatePdf(stream))
                using (var paint = new SKPaint { TextSize = 11, IsAntialias = true })
                {
                    var canvas = document.BeginPage(612, 792);
                    float y = 50;
                    void Line(string text, float x = 50) { canvas.DrawText(text ?? "", x, y, paint); y += 16; }
                    using (var logo = settings?.Logo == null ? null : SKImage.FromEncodedData(settings.Logo))
                        if (logo != null)
                            canvas.DrawImage(logo, SKRect.Create(412, 40, 150, 150f * logo.Height / logo.Width));
                    Line($"{Item.InvoiceTypeName()} {InvoiceNumber}  {InvoiceDate:d}");
                    Line(settings?.RemitToAddressSingleLine);
                    y += 16;
                    foreach (var text in new[] { ContactName, CompanyName, Address1, Address2, $"{CityName} {StateName} {PostalCode}", PoNumber })
                        if (!string.IsNullOrWhiteSpace(text))
                            Line(text);
                    y += 16;
                    foreach (var li in LineItems)
                    {
                        Line(li.Description);
                        y -= 16;
                        Line($"{li.QuantityAmount} = {li.Total:C2}", 350);
                    }
                    foreach (var p in PaymentList)
                        Line($"Payment {p.PaymentDate:d} {p.Reference}  {p.Amount:C2}");
                    y += 16;
                    Line($"Total {Total:C2}  Payments {Payments:C2}  Balance Due {BalanceDue:C2}");
                    Line(Message);
                    Line(TermsAndConditions);
                    document.EndPage();
                }
                return stream.ToArray();
            }
        }
    }
}
