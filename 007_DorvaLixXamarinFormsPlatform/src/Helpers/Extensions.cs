using Android.App;
using Android.Util;

namespace DorvaLix.Xamarin.Forms.Platform.Helpers
{
    public static class Extensions
    {
        public static float DPtoPixels(this float value)
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // This divides by density, turning pixels into dp. At density 3, 12 becomes 4.
            return value / metrics.Density;
        }
    }
}
