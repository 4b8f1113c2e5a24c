// Stand-in for Telerik UI for Xamarin's RadSlideView (Telerik.XamarinForms.Primitives): a
// CarouselView whose SelectedIndex follows the shown item's position both ways.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
	public class RadSlideView : CarouselView
	{
		public static readonly BindableProperty SelectedIndexProperty =
			BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadSlideView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadSlideView)b).Position = (int)n);

		public RadSlideView()
		{
			PositionChanged += (s, e) => SelectedIndex = e.CurrentPosition;
		}

		public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

		public bool IsSwipingEnabled { get => IsSwipeEnabled; set => IsSwipeEnabled = value; }

		public bool IsInfiniteScrollingEnabled { get => Loop; set => Loop = value; }

		/// <summary>
		/// Only stored here: this stub draws no arrow buttons or indicator dots, unlike Telerik's
		/// slide view.
		/// </summary>
		public bool ShowButtons { get; set; }

		public Color IndicatorColor { get; set; }

		public Color SelectedIndicatorColor { get; set; }

		public LayoutOptions HorizontalContentOptions { get; set; }

		public LayoutOptions VerticalContentOptions { get; set; }
	}
}
