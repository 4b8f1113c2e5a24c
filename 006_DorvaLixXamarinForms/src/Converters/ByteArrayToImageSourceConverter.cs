/*
 * Turns a byte array into an image source for one-way bindings. Any other value, null included,
 * gives null, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using System.IO;

namespace DorvaLix.Xamarin.Forms.Converters;

public class ByteArrayToImageSourceConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		ImageSource returnImageSource = null;

		var imageBytes = value as byte[];

		// The factory builds a fresh MemoryStream over the captured array whenever the image
		// source asks for a stream.
		if (imageBytes != null)
			returnImageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));

		return returnImageSource;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
