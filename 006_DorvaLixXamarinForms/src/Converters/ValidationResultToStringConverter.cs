/*
 * Renders a List of ValidationResult as text through ValidationHelpers.ResultsAsString; it is
 * one-way, and ConvertBack throws.
 */
using DorvaLix.Core.DataAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class ValidationResultToStringConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		var list = value as List<ValidationResult>;

		// Only the concrete List type matches. Null, arrays or other result collections fall
		// through to NotImplementedException.
		if (list != null)
			return ValidationHelpers.ResultsAsString(list);

		throw new NotImplementedException();
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
