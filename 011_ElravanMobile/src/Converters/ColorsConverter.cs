/*
 * Maps a Colors value to a Color for binding: five members look up a same-named entry in the
 * application's resources, Black uses the built-in colour, and anything else is transparent.
 */
using System;
using System.Globalization;
using Elravan.API.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// A card grouping's colour as a Xamarin.Forms colour, the named ones from app resources.
	/// </summary>
	public class ColorsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is null or not a Colors gives null here and so falls through to the
			// transparent default.
			switch (value as Colors?)
			{
				case Colors.Red: return (Color)Application.Current.Resources["Red"];
				case Colors.Yellow: return (Color)Application.Current.Resources["Yellow"];
				case Colors.Green: return (Color)Application.Current.Resources["Green"];
				case Colors.Blue: return (Color)Application.Current.Resources["Blue"];
				case Colors.Gray: return (Color)Application.Current.Resources["Gray"];
				case Colors.Black: return Color.Black;
				default: return Color.Transparent;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
