using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// The selected left tab stands on the page's background; the others on the dark bar.
	/// </summary>
	public class LeftTabSelectedBackgroundColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			(Color)Application.Current.Resources[value is true ? "BackgroundColor" : "DarkBackgroundColor"];

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
