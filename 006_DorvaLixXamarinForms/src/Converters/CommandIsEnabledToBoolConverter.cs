/*
 * Exposes whether a bound Xamarin.Forms Command can run now, passing the converter parameter to
 * CanExecute.
 */
using System;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class CommandIsEnabledToBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var cmd = value as Command;

		// Any other value, including ICommand types that are not Command, yields null rather than
		// false.
		if (cmd != null)
			return cmd.CanExecute(parameter);

		return null;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return null;
	}
}
