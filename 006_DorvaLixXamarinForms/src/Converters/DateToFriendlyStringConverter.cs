/*
 * Formats DateTime and DateTimeOffset values through their ToFriendlyString extensions for
 * display; it is one-way, and ConvertBack throws.
 */
using DorvaLix.Core;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

/// <summary>
/// Converts a date to a friendly string value
/// </summary>
public class DateToFriendlyStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is DateTime)
		{
			DateTime d = (DateTime)value;
			return d.ToFriendlyString();
		}

		// The two types are checked separately because a boxed DateTimeOffset is not a DateTime.
		// Any other value, including null, shows as an empty string.
		if (value is DateTimeOffset)
		{
			DateTimeOffset d = (DateTimeOffset)value;
			return d.ToFriendlyString();
		}

		return string.Empty;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
