/*
 * Code-behind for a compiled XAML page that binds a new MyAdsModel as its context and calls
 * SetBackButton(true) each time it appears.
 */
using Elravan.Mobile.ViewModel.Account;


using Xamarin.Forms.Xaml;


namespace Elravan.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAds : CustomContentPage
    {
        public MyAds()
        {
            InitializeComponent();

            MyAdsModel model = new MyAdsModel();
            this.BindingContext = model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called on every appearance, after the base handler, not once in the constructor.
            SetBackButton(true);
        }
    }
}
