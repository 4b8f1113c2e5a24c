/*
 * Shows an enum value by its GetDescription text and any other value by ToString; null stays null.
 */
using DorvaLix.Core;
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class EnumToStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var en = value as Enum;

		if (en != null) return en.GetDescription();

		if (value == null) return null;

		return value.ToString();
	}

	/// <summary>
	/// Going back only passes a string through unchanged; it does not parse the text into an enum
	/// value.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var ensm = value as string;

		if (ensm != null) return ensm;

		return null;
	}
}
