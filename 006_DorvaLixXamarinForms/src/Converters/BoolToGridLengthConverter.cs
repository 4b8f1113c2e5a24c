/*
 * Maps a bool to a grid row or column size for one-way bindings, and ConvertBack gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class BoolToGridLengthConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		GridLength gl = GridLength.Auto;

		if (parameter is GridLength)
		{
			var p = (GridLength)parameter;
			gl = p;
		}

		if (value is bool)
		{
			var b = (bool)value;

			// True yields the parameter's GridLength, or Auto when none is given. False yields 0,
			// and non-bool input gets that same length.
			return b ? gl : 0d;
		}

		return gl;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
