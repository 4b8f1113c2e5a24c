/*
 * Translates between an enum value and the matching entry of an item list that is built once from
 * the enum type.
 */
using DorvaLix.Core;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Converters;

public class EnumToEnumItemConverter : IValueConverter
{
	public EnumToEnumItemConverter(Type enumType, string notSetText = null)
	{
		// The list is built in the constructor, so each converter instance serves exactly one enum
		// type, fixed at creation.
		Items = EnumHelper.ToItemsNonGeneric(enumType, notSetText);
	}

	public IEnumItemList Items { get; }

	/// <summary>
	/// Convert looks up the item for a value, and ConvertBack returns the value held by a chosen
	/// item.
	/// </summary>
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Items.Find(value);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Items.FindValue(value);
	}
}
