/*
 * Code-behind for a resource dictionary whose entries are defined in its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Forms : ResourceDictionary
    {
        public Forms()
        {
            // Fills this dictionary from its XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
