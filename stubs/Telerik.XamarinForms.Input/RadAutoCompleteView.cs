// Stand-in for Telerik UI for Xamarin's RadAutoCompleteView (Telerik.XamarinForms.Input, a paid
// product not served here): an Entry over a ListView of suggestions. The suggestions are the
// ItemsSource items whose TextSearchPath text matches the typed text by CompletionMode;
// choosing one puts its text in the entry and raises SuggestionItemSelected.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
	public class RadAutoCompleteView : ContentView
	{
		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(RadAutoCompleteView), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).OnTextChanged((string)o, (string)n));
		public static readonly BindableProperty WatermarkProperty =
			BindableProperty.Create(nameof(Watermark), typeof(string), typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b)._entry.Placeholder = (string)n);
		public static readonly BindableProperty TextSearchPathProperty =
			BindableProperty.Create(nameof(TextSearchPath), typeof(string), typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).Filter());
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).OnItemsSourceChanged(o, n));
		public static readonly BindableProperty CompletionModeProperty =
			BindableProperty.Create(nameof(CompletionMode), typeof(CompletionMode), typeof(RadAutoCompleteView), CompletionMode.StartsWith, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).Filter());
		/// <summary>
		/// Never read, so choosing a suggestion only replaces the entry's text in this stub, unlike
		/// Telerik's view, which keeps each choice as a token in the box when this is Tokens.
		/// </summary>
		public static readonly BindableProperty DisplayModeProperty =
			BindableProperty.Create(nameof(DisplayMode), typeof(SuggestionsDisplayMode), typeof(RadAutoCompleteView), SuggestionsDisplayMode.Plain);
		/// <summary>
		/// Never read, so this stub only lists suggestions below the entry, unlike Telerik's view,
		/// which with Append or SuggestAppend also completes the typed text inline with the first
		/// match.
		/// </summary>
		public static readonly BindableProperty SuggestModeProperty =
			BindableProperty.Create(nameof(SuggestMode), typeof(SuggestMode), typeof(RadAutoCompleteView), SuggestMode.Suggest);

		readonly Entry _entry = new Entry();
		readonly ListView _suggestions = new ListView { IsVisible = false };

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;

		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
		public string TextSearchPath { get => (string)GetValue(TextSearchPathProperty); set => SetValue(TextSearchPathProperty, value); }
		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public CompletionMode CompletionMode { get => (CompletionMode)GetValue(CompletionModeProperty); set => SetValue(CompletionModeProperty, value); }
		public SuggestionsDisplayMode DisplayMode { get => (SuggestionsDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
		public SuggestMode SuggestMode { get => (SuggestMode)GetValue(SuggestModeProperty); set => SetValue(SuggestModeProperty, value); }

		// The items shown as suggestions for the current text.
		IList FilteredItems = new object[0];

		public RadAutoCompleteView()
		{
			_entry.TextChanged += (s, e) => Text = e.NewTextValue;
			_suggestions.ItemTemplate = new DataTemplate(() =>
			{
				var cell = new TextCell();
				cell.SetBinding(TextCell.TextProperty, new Binding(".", converter: new ItemTextConverter(this)));
				return cell;
			});
			_suggestions.ItemSelected += (s, e) =>
			{
				if (e.SelectedItem == null)
					return;
				_suggestions.SelectedItem = null;
				Text = ItemText(e.SelectedItem);
				_suggestions.IsVisible = false;
				SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(e.SelectedItem));
			};
			Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
		}

		void OnTextChanged(string oldText, string newText)
		{
			_entry.Text = newText;
			TextChanged?.Invoke(this, new TextChangedEventArgs(oldText, newText));
			Filter();
		}

		// Suggestions added to an observable source later (as a search comes back) are offered too.
		void OnItemsSourceChanged(object oldSource, object newSource)
		{
			if (oldSource is INotifyCollectionChanged oldItems)
				oldItems.CollectionChanged -= ItemsChanged;
			if (newSource is INotifyCollectionChanged newItems)
				newItems.CollectionChanged += ItemsChanged;
			Filter();
		}

		void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Filter();

		void Filter()
		{
			var text = Text;
			FilteredItems = string.IsNullOrEmpty(text) || ItemsSource == null
				? new object[0]
				: ItemsSource.Cast<object>().Where(item => Matches(ItemText(item), text)).ToList();
			_suggestions.ItemsSource = FilteredItems;
			// A list whose only suggestion is the text itself has nothing left to offer.
			_suggestions.IsVisible = FilteredItems.Count > 0 && !(FilteredItems.Count == 1 && ItemText(FilteredItems[0]) == text);
		}

		bool Matches(string itemText, string text) =>
			itemText != null && (CompletionMode == CompletionMode.Contains
				? itemText.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0
				: itemText.StartsWith(text, StringComparison.CurrentCultureIgnoreCase));

		string ItemText(object item)
		{
			if (item == null || string.IsNullOrEmpty(TextSearchPath))
				return item?.ToString();
			return item.GetType().GetProperty(TextSearchPath)?.GetValue(item)?.ToString();
		}

		class ItemTextConverter : IValueConverter
		{
			readonly RadAutoCompleteView _owner;
			public ItemTextConverter(RadAutoCompleteView owner) => _owner = owner;
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => _owner.ItemText(value);
			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
		}
	}
}
