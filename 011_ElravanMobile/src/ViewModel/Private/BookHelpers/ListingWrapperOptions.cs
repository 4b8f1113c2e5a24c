/*
 * Byte-backed selection modes for a listing wrapper; MultiSelect turns the visibility converter
 * true.
 */
using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.Couchbase.EBook;

namespace Elravan.Mobile.ViewModel.Private.BookHelpers
{
	public enum ListingWrapperOptions : byte
	{
		Default,
		NotSelectable,
		MultiSelect
	}
}
