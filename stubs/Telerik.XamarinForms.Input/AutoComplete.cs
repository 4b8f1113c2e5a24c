// Stand-in for Telerik UI for Xamarin's AutoComplete types (Telerik.XamarinForms.Input.AutoComplete):
// the modes RadAutoCompleteView takes and the arguments of its selection event.
using System;

namespace Telerik.XamarinForms.Input.AutoComplete
{
	public enum CompletionMode { StartsWith, Contains }

	public enum SuggestionsDisplayMode { Plain, Tokens }

	public enum SuggestMode { Suggest, Append, SuggestAppend }

	public class SuggestionItemSelectedEventArgs : EventArgs
	{
		public SuggestionItemSelectedEventArgs(object dataItem) => DataItem = dataItem;

		public object DataItem { get; }
	}
}
