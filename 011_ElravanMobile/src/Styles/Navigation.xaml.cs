/*
 * Code-behind for a XAML resource dictionary compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Styles
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Navigation : ResourceDictionary
	{
		public Navigation ()
		{
			// Fills this dictionary with the resources declared in its XAML.
			InitializeComponent ();
		}
	}
}
