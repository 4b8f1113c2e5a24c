/*
 * Shows a listing's stored advertisement picture as a Xamarin.Forms image in a book page. When the
 * binding context becomes a ListingWrapper, it picks visibility from the column count and the
 * ad-only flag. For a directory listing with an ad, it then loads the ad record from the
 * database's EBookCB store and streams its bytes as the source. Measurement sizes the image from
 * the column count and the listing's ad height.
 */
namespace Elravan.Mobile.View.Private.BookHelpers.Templates
{
    using System.IO;
    using Elravan.API.Data;
    using Elravan.API.EBook;
    using Elravan.Couchbase;
    using Elravan.Couchbase.Data;
    using Elravan.Mobile.ViewModel.Private.BookHelpers;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    /// <summary>Advertisement image of a listing.</summary>
    [Preserve]
    public class AdvertisementImage : Image
    {
        /// <summary>
        /// Last size computed by OnMeasure.
        /// </summary>
        private Size _imageSize = Size.Zero;

        /// <summary>Initializes a new instance of the <see cref="AdvertisementImage"/> class.</summary>
        public AdvertisementImage()
        {
            this.Aspect = Aspect.AspectFit;
        }

        /// <summary>Notifies the view that the <see cref="P:Xamarin.Forms.BindableObject.BindingContext"></see> property has changed.</summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Hidden first, so a view rebound to a non-wrapper or to a listing without an ad ends
            // up hidden.
            this.IsVisible = false;
            if (this.BindingContext is ListingWrapper wrapper)
            {
                if (wrapper.Listing != null && wrapper.Listing.HasAd())
                {
                    // One column shows the ad unless the wrapper is ad-only; two or three columns
                    // show it only when ad-only; any other count keeps it hidden.
                    switch (wrapper.Columns)
                    {
                        case 1:
                            if (!wrapper.IsAdOnly)
                            {
                                this.IsVisible = true;
                            }

                            break;
                        case 2:
                        case 3:
                            if (wrapper.IsAdOnly)
                            {
                                this.IsVisible = true;
                            }

                            break;
                    }
                }

                if (this.IsVisible)
                {
                    // Cleared so a rebound view does not keep a previous ad when no image is found
                    // below.
                    this.Source = null;
                    if (wrapper.Listing is Elravan.Couchbase.Data.Directory directory)
                    {
                        if (((IDirectory)directory).HasAd())
                        {
                            // The new DirectoryAd only supplies the Id; Get replaces it with the
                            // stored record and may yield null.
                            var ad = new DirectoryAd(directory);
                            ad = Database.Current.EBookCB.Get<DirectoryAd>(ad.Id);
                            if (ad?.Image != null)
                            {
                                // The factory opens a fresh MemoryStream over the byte array each
                                // time the source is read.
                                this.Source = ImageSource.FromStream(() => new MemoryStream(ad.Image));
                            }
                        }
                    }

                    // Forces OnMeasure to run again for the new context.
                    this.InvalidateMeasure();
                }
            }
        }

        /// <summary>Size request calculation handling.</summary>
        /// <param name="widthConstraint">Width constraint.</param>
        /// <param name="heightConstraint">Height constraint.</param>
        /// <returns>Size request.</returns>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (this.BindingContext is ListingWrapper wrapper)
            {
                if (wrapper.Listing != null)
                {
                    double widthFactor = 0;
                    double lineFactor = 0;

                    // Example: two columns, constraint 300, AdHeight 8.88 gives width 198 and
                    // height ratio 2, so 198 by 396.
                    switch (wrapper.Columns)
                    {
                        case 3:
                            widthFactor = 1;
                            lineFactor = 6.75;
                            break;
                        case 2:
                            widthFactor = .66;
                            lineFactor = 4.44;
                            break;
                        case 1:
                            widthFactor = .33;
                            lineFactor = 2.15;
                            break;
                    }

                    double heightFactor = wrapper.Listing.AdHeight / lineFactor;
                    double width = widthConstraint * widthFactor;

                    // On Android width grows by density while the ratio shrinks by it, so height
                    // is unchanged: density 2 turns 198 by 396 into 396 by 396.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        width *= DeviceDisplay.MainDisplayInfo.Density;
                        heightFactor /= DeviceDisplay.MainDisplayInfo.Density;
                    }

                    this._imageSize = new Size(width, width * heightFactor);
                    return new SizeRequest(this._imageSize, Size.Zero);
                }
            }

            // No wrapper or listing falls back to the base image measurement.
            return base.OnMeasure(widthConstraint, heightConstraint);
        }
    }
}
