/*
 * Xamarin.Forms page that makes its own ProductsModel its binding context and calls the model's
 * Activated method, passing null, each time the page appears.
 */
using Elravan.Mobile.ViewModel.Private.Accounting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Accounting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Products : ContentPage
    {
        private readonly ProductsModel _model;

        public Products()
        {
            InitializeComponent();

            _model = new ProductsModel();

            // The bindings declared in the XAML resolve against this one model instance, which is
            // kept for the page's whole lifetime.
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _model.Activated(null);
        }
    }
}
