/*
 * Inverts a boolean in both directions, so a bound property can drive the opposite state of a
 * control.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class NotBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool)
		{
			var b = (bool)value;
			return !b;
		}

		// Text is parsed after ToString, so "False" becomes true. Null or text that does not parse
		// throws instead of giving a default.
		if (value != null && bool.TryParse(value.ToString(), out var bb))
		{
			return !bb;
		}

		throw new InvalidOperationException("The target must be a boolean");
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool)
		{
			var b = (bool)value;
			return !b;
		}

		// This mirrors Convert, since inverting a second time restores the original value.
		if (value != null && bool.TryParse(value.ToString(), out var bb))
		{
			return !bb;
		}

		throw new InvalidOperationException("The target must be a boolean");

	}
}
