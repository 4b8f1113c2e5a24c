using System;
using System.Globalization;
using Elravan.API.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// Where a note's card is: its city, state and (outside the USA) country.
	/// </summary>
	public class NoteToFullAddressStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			(value as INote).Location() ?? string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
