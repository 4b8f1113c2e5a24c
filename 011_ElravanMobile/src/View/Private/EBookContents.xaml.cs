/*
 * Shows the e-book table of contents bound to a TocModel: each appearance activates that model and
 * then any rotating-ads model, and size changes swap between side-by-side landscape and stacked
 * portrait layouts.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elravan.API.Data.Communication;
using Elravan.Mobile.ViewModel.Private;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EBookContents : CustomContentPage
    {
        readonly TocModel _model;

        public EBookContents()
        {
            InitializeComponent();

            _model = new TocModel();
            // Subscribed in the constructor, so the handler is attached before OnAppearing first
            // calls Activated.
            _model.DatabaseIsOpen += _model_DatabaseIsOpen;
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetBackButton(false);
            await _model.Activated();

            // Ads activate only after the TOC model's activation finishes, and only when the ad
            // view's context is a RotatingAdsModel.
            if (Ads.BindingContext is RotatingAdsModel model)
            {
                await model.Activated();
            }
        }

        private void _model_DatabaseIsOpen(object sender, EventArgs e)
        {
            Messages.DisplayMessages(MessageAreas.EBookTOC);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A square page counts as landscape; at 800 by 480 the TOC gets 480 and the ads a 320
            // by 320 square.
            var isLandscape = width >= height;
            LayoutStack.Orientation = isLandscape ? StackOrientation.Horizontal : StackOrientation.Vertical;
            TocStack.WidthRequest = isLandscape ? width * 0.6 : width;
            Ads.WidthRequest = isLandscape ? width * 0.4 : width;

            // Make ad unit a square
            Ads.HeightRequest = Ads.WidthRequest;

            // In portrait the ads and separator are hidden, so the full widths set above do not
            // show.
            Ads.IsVisible = isLandscape;
            SeparatorV.IsVisible = isLandscape;
        }
    }
}
