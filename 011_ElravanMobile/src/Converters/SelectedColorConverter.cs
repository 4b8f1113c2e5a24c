using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// A selected bottom tab is red, the others the light text colour.
	/// </summary>
	public class SelectedColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			(Color)Application.Current.Resources[value is true ? "Red" : "LightTextColor"];

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
