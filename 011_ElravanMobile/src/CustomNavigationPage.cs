/*
 * Navigation page that passes its root page straight to NavigationPage.
 */
using Xamarin.Forms;

namespace Elravan.Mobile
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage (Page root) : base(root)
        {
        }
    }
}
