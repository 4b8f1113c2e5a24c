using System;
using System.Globalization;
using Elravan.API.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters.User
{
	/// <summary>
	/// What a user's volume is: its edition and how many users it covers.
	/// </summary>
	public class UserVolumeDetailsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is IVolumeAndQuantity volume ? $" ({volume.DisplayNameFromVolume()}, {volume.UserCount()} users)" : string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
