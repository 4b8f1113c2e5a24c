/*
 * Prefixes a non-blank string with "Newspaper: "; a blank string, a null or a non-string value
 * gives null. It is one-way only.
 */
using System;
using System.Globalization;


using Xamarin.Forms;

namespace Elravan.Mobile.Converters.EBook
{
	public class NewspaperNumbersToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is String)
			{
				String numbers = (String)value;
				if (String.IsNullOrWhiteSpace(numbers))
				{
					return null;
				}
				return "Newspaper: " + numbers;
			}
			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
