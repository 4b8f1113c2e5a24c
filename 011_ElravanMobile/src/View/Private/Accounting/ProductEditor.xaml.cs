/*
 * Shows a dialog for editing a product through a ProductEditorModel used as its binding context,
 * activates that model each time the page appears, and passes the model's save notification on
 * through the page's own ItemSaved event.
 */
using Elravan.Mobile.ViewModel.Private.Accounting;
using Elravan.API.Data.Accounting;
using System;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Accounting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductEditor : DialogPage
    {
        private readonly ProductEditorModel _model;

        #region Constructors
        public ProductEditor(IProduct product)
            : base(true)
        {
            InitializeComponent();

            _model = new ProductEditorModel(product);
            // The page subscribes before any activation, so a save raised by the model always
            // reaches the forwarding handler.
            _model.ItemSaved += Model_ItemSaved;
            BindingContext = _model;
        }
        #endregion


        #region Model-Controller Pattern

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Activate the view and UI model
            await _model.Activated(null);
        }

        #endregion


        #region Model Implementation

        public event EventHandler<IProduct> ItemSaved;

        private void Model_ItemSaved(object sender, IProduct e)
        {
            // Callers see the page as sender, not the model; with no subscribers the notification
            // is dropped.
            ItemSaved?.Invoke(this, e);
        }

        #endregion
    }
}
