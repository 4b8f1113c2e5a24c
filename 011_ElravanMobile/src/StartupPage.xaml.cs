/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace Elravan.Mobile
{
    public partial class StartupPage : ContentPage
    {
        public StartupPage()
        {
            InitializeComponent();
        }
    }
}
