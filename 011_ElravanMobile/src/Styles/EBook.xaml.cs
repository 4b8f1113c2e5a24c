/*
 * Backs a XAML resource dictionary, compiled at build time, that its constructor fills.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Styles {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EBook : ResourceDictionary {
        public EBook() {
            // Loads the entries declared in the paired XAML into this dictionary.
            this.InitializeComponent();
        }
    }
}
