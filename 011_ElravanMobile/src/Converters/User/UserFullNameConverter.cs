/*
 * Passes a bound IUserBase to FullName(); any other value, null included, gives an empty string,
 * and converting back throws.
 */
using System;
using System.Globalization;
using Elravan.API.Data.User;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters.User
{
	/// <summary>
	/// A user's first and last name.
	/// </summary>
	public class UserFullNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is IUserBase user ? user.FullName() : string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
