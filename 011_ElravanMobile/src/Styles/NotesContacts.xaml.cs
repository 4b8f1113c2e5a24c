/*
 * Resource dictionary compiled from XAML, whose entries InitializeComponent loads when it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotesContacts : ResourceDictionary
	{
		public NotesContacts()
		{
			InitializeComponent();
		}
	}
}
