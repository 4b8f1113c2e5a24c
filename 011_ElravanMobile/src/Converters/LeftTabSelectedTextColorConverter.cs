using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// Text of the selected left tab is red on the light background; the others light on the dark bar.
	/// </summary>
	public class LeftTabSelectedTextColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			(Color)Application.Current.Resources[value is true ? "Red" : "LightBackgroundColor"];

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
