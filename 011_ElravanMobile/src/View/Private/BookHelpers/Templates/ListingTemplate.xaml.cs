/*
 * Hides the listing's name-and-address and contact elements whenever the binding context becomes
 * an ad-only ListingWrapper, and shows them otherwise.
 */
namespace Elravan.Mobile.View.Private.BookHelpers.Templates {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ListingTemplate : global::Xamarin.Forms.ContentView {
        
        public ListingTemplate() {
            this.InitializeComponent();
        }
        
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            Elravan.Mobile.ViewModel.Private.BookHelpers.ListingWrapper wrapper = this.BindingContext as Elravan.Mobile.ViewModel.Private.BookHelpers.ListingWrapper;
            // A null or non-ListingWrapper context changes nothing here, so both elements keep
            // whatever visibility they last had.
            if (wrapper != null) {
                this.ListingNameAddr.IsVisible = !wrapper.IsAdOnly;
                this.ListingContact.IsVisible = !wrapper.IsAdOnly;
            }
        }
    }
}
