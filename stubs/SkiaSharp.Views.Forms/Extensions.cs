// Stand-in for SkiaSharp.Views.Forms' colour conversions between Xamarin.Forms.Color
// (components 0..1) and SKColor (bytes 0..255).
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
	public static class Extensions
	{
		public static SKColor ToSKColor(this Color color) =>
			new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));

		public static Color ToFormsColor(this SKColor color) =>
			Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);

		// Color.Default holds -1 components; they come out as 0.
		static byte ToByte(double component) => (byte)System.Math.Round(System.Math.Clamp(component, 0, 1) * 255);
	}
}
