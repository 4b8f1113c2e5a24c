/*
 * Passes strings through and turns every other value into an empty string without calling
 * ToString, so a number shows as blank.
 */
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class ObjectToStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var str = value as string;

		if (str != null)
			return str;

		return string.Empty;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var s = value as string;

		// Going back, only strings come through; anything else becomes null.
		if (s != null)
		{
			return s;
		}

		return null;
	}
}
