/*
 * Edits a firm's invoice settings on a modal page. Picking a logo from the photo library copies
 * the image into Logo as bytes and marks the settings modified. Saving runs the base save, writes
 * the item to the CoreCB store of the current database and goes back. Any failure is shown in an
 * error dialog rather than thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorvaLix.Xamarin.Forms.Model;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Elravan.API.Models.Accounting;
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Xamarin.Forms.Internals;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class InvoiceSettingsModel : InvoiceSettingsViewModel<InvoiceSettings>
    {
        /// <summary>
        /// Guid.NewGuid() runs on every construction, so without a current firm each editor gets a
        /// different firm id.
        /// </summary>
        public InvoiceSettingsModel(InvoiceSettings item) : base(item, Elravan.Couchbase.Database.Current.UserId, Elravan.Couchbase.Database.Current.FirmId.GetValueOrDefault(Guid.NewGuid()),new CommandCreator(),new MessageDisplay())
        {
            IsModal = true;
        }
        public override async Task Activated(object sender = null)
        {
            await base.Activated(sender);
        }
        protected override async Task SelectLogo()
        {
            try
            {
                if (!await CrossMedia.Current.Initialize())
                    throw new Exception("Access to your photo library cannot be initialized");

                if (!CrossMedia.Current.IsPickPhotoSupported)
                    throw new Exception("Access to selecting a photo from your library has not been granted.");
                

                // MaxWidthHeight caps the picked photo at 400 pixels on its longer side, which
                // keeps the stored logo small.
                var options = new PickMediaOptions { MaxWidthHeight = 400, ModalPresentationStyle=MediaPickerModalPresentationStyle.OverFullScreen};
                var result = await CrossMedia.Current.PickPhotoAsync(options);
                if (result != null)
                {
                    var mystream = result.GetStreamWithImageRotatedForExternalStorage();
                    using (var ms = new MemoryStream())
                    {
                        await mystream.CopyToAsync(ms);
                        Logo = ms.ToArray();
                    }
                    IsModified = true;
                }
            }
            catch (Exception ex)
            {
                await MessageDisplay.DisplayError(ex, "Invoice Settings Message", "Ok");
            }
        }

        protected override async Task DoCancel()
        {
            await this.DoNavigateBack();
        }

        protected override async Task SaveItem()
        {
            try
            {
                await base.SaveItem();

                // This write comes after the base save, so if the base save throws, neither this
                // write nor the navigation happens.
                Database.Current.CoreCB.Save(Item);
                await this.DoNavigateBack();

            }
            catch (Exception ex)
            {
                await MessageDisplay.DisplayError(ex, null, "Ok");
            }
        }
    }
}
