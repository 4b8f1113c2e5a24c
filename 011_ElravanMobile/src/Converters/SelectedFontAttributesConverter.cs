/*
 * Makes text bold only when the bound value is the boolean true; any other value, null included,
 * gives normal text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// A selected bottom tab's text is bold.
	/// </summary>
	public class SelectedFontAttributesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is true ? FontAttributes.Bold : FontAttributes.None;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
