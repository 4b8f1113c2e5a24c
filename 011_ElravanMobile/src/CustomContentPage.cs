/*
 * Base page that turns on iOS safe-area layout in its constructor, keeping derived pages' content
 * inside the device's safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Elravan.Mobile
{
    public class CustomContentPage : ContentPage
    {
        public CustomContentPage() : base()
        {
            On<iOS>().SetUseSafeArea(true);
        }

        protected void SetBackButton(bool show)
        {
        }
    }
}
