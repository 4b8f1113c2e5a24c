/*
 * Code-behind for a resource dictionary compiled from XAML at build time; its constructor loads
 * the declared resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Html : ResourceDictionary
    {
        public Html()
        {
			InitializeComponent();
		}
    }
}
