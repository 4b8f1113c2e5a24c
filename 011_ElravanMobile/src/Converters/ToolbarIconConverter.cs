using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// A toolbar icon from the parameter's two Font Awesome glyphs: the first when the value is
	/// true, the second otherwise.
	/// </summary>
	public class ToolbarIconConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var glyphs = parameter as string ?? string.Empty;
			var index = value is true ? 0 : 1;
			return new FontImageSource
			{
				Glyph = glyphs.Length > index ? glyphs[index].ToString() : string.Empty,
				FontFamily = "FontAwesome Solid"
			};
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
