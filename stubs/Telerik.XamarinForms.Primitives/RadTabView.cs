// Stand-in for Telerik UI for Xamarin's RadTabView (Telerik.XamarinForms.Primitives): a row of
// header buttons over the selected item's content; tapping a header selects its item.
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
	[ContentProperty(nameof(Content))]
	public class TabViewItem : BindableObject
	{
		public static readonly BindableProperty IsSelectedProperty =
			BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TabViewItem)b).Owner?.OnSelected((TabViewItem)b, (bool)n));

		internal RadTabView Owner;

		public string HeaderText { get; set; }

		public View Content { get; set; }

		public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
	}

	public class RadTabView : ContentView
	{
		readonly StackLayout _headers = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
		readonly ContentView _body = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };

		public RadTabView()
		{
			Items.CollectionChanged += (s, e) => Arrange();
			Content = new StackLayout { Spacing = 0, Children = { _headers, _body } };
		}

		public ObservableCollection<TabViewItem> Items { get; } = new ObservableCollection<TabViewItem>();

		/// <summary>
		/// This is read-only here, unlike Telerik's settable SelectedItem, so an item is selected
		/// only through IsSelected or a header tap.
		/// </summary>
		public TabViewItem SelectedItem => Items.FirstOrDefault(i => i.IsSelected) ?? Items.FirstOrDefault();

		void Arrange()
		{
			_headers.Children.Clear();
			foreach (var item in Items)
			{
				item.Owner = this;
				var header = new Button { Text = item.HeaderText, HorizontalOptions = LayoutOptions.FillAndExpand };
				header.Clicked += (s, e) => item.IsSelected = true;
				_headers.Children.Add(header);
			}
			_body.Content = SelectedItem?.Content;
		}

		internal void OnSelected(TabViewItem item, bool selected)
		{
			if (selected)
				foreach (var other in Items.Where(i => i != item))
					other.IsSelected = false;
			_body.Content = SelectedItem?.Content;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var item in Items)
				SetInheritedBindingContext(item, BindingContext);
		}
	}
}
