/*
 * Reports whether a bound ICollection has no items, for one-way bindings; ConvertBack gives null.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class CollectionIsEmptyConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var col = value as ICollection;

		// Null or a value that is not an ICollection gives false, so only a real collection with
		// zero items counts as empty.
		if (col != null)
			return col.Count == 0;

		return false;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return null;
	}
}
