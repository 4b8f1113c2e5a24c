using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters.User
{
	/// <summary>
	/// The initials of a user's name, at most two, upper case: "jane q public" gives "JP".
	/// </summary>
	public class UserNameToInitialsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var words = (value as string ?? string.Empty).Split(new[] { ' ', '@', '.' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return string.Empty;
			var initials = words.Length == 1 ? words[0].Substring(0, 1) : $"{words[0][0]}{words.Last()[0]}";
			return initials.ToUpper(culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
