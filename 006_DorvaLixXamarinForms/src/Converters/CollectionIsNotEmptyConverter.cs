/*
 * Reports whether a bound ICollection holds items, for one-way bindings; ConvertBack gives null.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class CollectionIsNotEmptyConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var col = value as ICollection;

		// Null or a non-collection gives true here, while CollectionIsEmptyConverter gives false
		// for the same input.
		if (col != null)
			return col.Count > 0;

		return true;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return null;
	}
}
