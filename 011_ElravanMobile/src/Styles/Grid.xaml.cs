/*
 * Code-behind for a resource dictionary compiled from XAML at build time; constructing it loads
 * its resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Elravan.Mobile.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Grid : ResourceDictionary
    {
		public Grid()
		{
			InitializeComponent();
		}
    }
}
