/*
 * Turns a format value into a label ending in " Format", using an IEnumItem's text or the
 * BookFormats description; any other value, including null, yields an empty string.
 */
using DorvaLix.Core;
using Elravan.API.EBook;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	public class BookFormatConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> value is IEnumItem enumItem ?
				enumItem.Text + " Format" :
				value is BookFormats bf ?
					EnumHelper.GetDescription(bf) + " Format" :
					"";

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
	}
}
