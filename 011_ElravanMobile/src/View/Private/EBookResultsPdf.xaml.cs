/*
 * Shows a PDF in the ViewerT viewer, loaded from a table-of-contents entry or from raw bytes with
 * a title, with a view model built from the same input as binding context. On appearing it
 * activates the model, then swaps in NoPdf if nothing was loaded.
 */
#region Using Directives

using System;

using Xamarin.Forms.Xaml;

using Elravan.Mobile.ViewModel.Private;
using Elravan.API.Data;

#endregion

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EBookResultsPdf : CustomContentPage
    {
        #region Private Fields

        private readonly EBookResultsPdfModel _model;

        #endregion

        #region Constructors

        public EBookResultsPdf(ITocEntry entry)
        {
            InitializeComponent();

            _model = new EBookResultsPdfModel(entry);
            BindingContext = _model;

            // A null entry or missing contents leaves Source unset, which OnAppearing turns into
            // the NoPdf fallback.
            if (entry?.Contents != null)
            {
                ViewerT.Source = 
                    new Telerik.XamarinForms.PdfViewer.ByteArrayDocumentSource(entry.Contents, true);
            }
        }

        public EBookResultsPdf(byte[] pdfBytes, string documentTitle)
        {
            InitializeComponent();

            _model = new EBookResultsPdfModel(documentTitle);
            BindingContext = _model;

            // A zero-length array is treated like null, so empty bytes also end at NoPdf.
            if (pdfBytes != null && pdfBytes.Length > 0)
            {
                ViewerT.Source = 
                    new Telerik.XamarinForms.PdfViewer.ByteArrayDocumentSource(pdfBytes, true);
            }
        }

        #endregion

        #region Protected Methods

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetBackButton(true);

            await _model.Activated(null);

            if(ViewerT.Source == null)
            {
                ViewerT.IsVisible = false;
                NoPdf.IsVisible = true;
            }
        }

        #endregion

        #region Private Methods

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // Pops this page from the shared navigation stack held by FrameModel.Current.
            await FrameModel.Current.Navigation.PopAsync();
        }

        #endregion
    }
}
