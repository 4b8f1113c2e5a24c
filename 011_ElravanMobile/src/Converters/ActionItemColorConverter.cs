/*
 * Picks an action item's color: destructive items use the app's Red resource, other default items
 * use Green, and anything else gets Color.Default.
 */
using System;
using DorvaLix.Core.ViewModels;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters
{
	public class ActionItemColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
			value is ActionItem act ?
				act.IsDestructive ?
					(Color)Application.Current.Resources["Red"] :
					act.IsDefault ?
						(Color)Application.Current.Resources["Green"] :
						Color.Default :
					Color.Default;

		/// <summary>
		/// Only one-way bindings work, since converting back throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			=> throw new NotImplementedException();
	}
}
