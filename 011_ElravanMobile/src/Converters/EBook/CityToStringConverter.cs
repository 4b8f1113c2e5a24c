/*
 * Turns a bound city into one line of text, with the converter parameter choosing the form.
 */
using System;
using System.Globalization;
using System.Text;
using DorvaLix.Core;
using Elravan.API.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters.EBook
{
	/// <summary>
	/// A city heading: its name, or with parameter AirNewsPop its airport and newspaper numbers
	/// and population.
	/// </summary>
	public class CityToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is ICity city))
				return string.Empty;
			// The match is case-sensitive, so any other parameter, including null, yields the
			// name.
			if (!"AirNewsPop".Equals(parameter as string))
				return city.Name;

			var info = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(city.AirportNumbers))
				info.AppendToken("Airport: " + city.AirportNumbers, "  ");
			if (!string.IsNullOrWhiteSpace(city.NewspaperNumbers))
				info.AppendToken("Newspaper: " + city.NewspaperNumbers, "  ");
			// A missing population counts as 0 and is skipped; N0 writes 12000 as 12,000 in an
			// en-US culture; with no parts the text is empty.
			if (city.Population.GetValueOrDefault() > 0)
				info.AppendToken("Pop: " + city.Population.Value.ToString("N0", culture), "  ");
			return info.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
