/*
 * Code-behind for a Xamarin.Forms resource dictionary whose XAML is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Lists : ResourceDictionary
	{
		public Lists()
		{
			// Fills this dictionary with the entries declared in its XAML.
			InitializeComponent();
		}
	}
}
