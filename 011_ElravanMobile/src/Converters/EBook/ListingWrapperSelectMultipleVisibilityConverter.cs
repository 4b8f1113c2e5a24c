/*
 * Returns true only when the value is a listing wrapper whose Option is MultiSelect, or is
 * MultiSelect itself; any other value, null included, gives false. ConvertBack throws, so the
 * binding is one-way.
 */
using System;
using System.Globalization;

using Elravan.Mobile.ViewModel.Private.BookHelpers;

using Xamarin.Forms;

namespace Elravan.Mobile.Converters.EBook
{
	public class ListingWrapperSelectMultipleVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(value is ListingWrapper)
			{
				ListingWrapper lw = (ListingWrapper)value;
				return lw.Option == ListingWrapperOptions.MultiSelect;
			}
			else if(value is ListingWrapperOptions)
			{
				ListingWrapperOptions opt = (ListingWrapperOptions)value;
				return (opt == ListingWrapperOptions.MultiSelect);
			}
			return false;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
