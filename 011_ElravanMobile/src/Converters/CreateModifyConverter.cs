using System;
using System.Globalization;
using Elravan.API.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	/// <summary>
	/// The created (parameter CREATE) or modified date of a record as a local short date; a record
	/// never modified gives an empty text.
	/// </summary>
	public class CreateModifyConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is IDataObjectCreateModify item))
				return string.Empty;
			var date = "CREATE".Equals(parameter as string, StringComparison.OrdinalIgnoreCase) ? item.CreateDate : item.ModifyDate;
			return date?.ToLocalTime().ToString("d", culture) ?? string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
