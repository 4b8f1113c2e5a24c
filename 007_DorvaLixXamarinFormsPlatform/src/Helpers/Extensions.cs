using Android.App;
using Android.Util;

namespace DorvaLix.Xamarin.Forms.Platform.Helpers
{
    public static class Extensions
    {
        public static float DPtoPixels(this float value)
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // This multiplies by density, turning dp into pixels. At density 3, 4 becomes 12.
            return value * metrics.Density;
        }
    }
}
