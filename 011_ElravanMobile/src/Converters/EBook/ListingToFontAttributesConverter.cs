using System;
using System.Globalization;
using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters.EBook
{
	/// <summary>
	/// A listing printed bold in the book is bold in the list too.
	/// </summary>
	public class ListingToFontAttributesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var listing = value is ListingWrapper wrapper ? wrapper.Listing : value as IDirectory;
			return listing != null && listing.IsBold() ? FontAttributes.Bold : FontAttributes.None;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
