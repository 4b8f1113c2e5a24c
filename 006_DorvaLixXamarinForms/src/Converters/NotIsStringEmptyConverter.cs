using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

/// <summary>
/// True when the value's text is not null or empty, e.g. to show an error message only when
/// there is one.
/// </summary>
public class NotIsStringEmptyConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return !string.IsNullOrEmpty(value?.ToString());
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
