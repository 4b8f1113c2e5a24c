// Stand-in for Telerik UI for Xamarin's RadSideDrawer (Telerik.XamarinForms.Primitives): the main
// content, with the drawer content shown beside it while the drawer is open.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
	/// <summary>
	/// Only Bottom exists here, while Telerik's drawer can also sit Left, Right or Top; this stub
	/// always adds the drawer below the main content.
	/// </summary>
	public enum SideDrawerLocation { Bottom }

	public enum SideDrawerTransitionType { Push }

	public class RadSideDrawer : ContentView
	{
		public static readonly BindableProperty MainContentProperty =
			BindableProperty.Create(nameof(MainContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());
		public static readonly BindableProperty DrawerContentProperty =
			BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());
		public static readonly BindableProperty IsOpenProperty =
			BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());

		readonly StackLayout _layout = new StackLayout { Spacing = 0 };

		public RadSideDrawer() => Content = _layout;

		public View MainContent { get => (View)GetValue(MainContentProperty); set => SetValue(MainContentProperty, value); }

		public View DrawerContent { get => (View)GetValue(DrawerContentProperty); set => SetValue(DrawerContentProperty, value); }

		public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

		/// <summary>
		/// Only stored here: no swipe opens or closes the drawer, unlike Telerik, where gestures
		/// can.
		/// </summary>
		public bool AreGesturesEnabled { get; set; }

		public SideDrawerLocation DrawerLocation { get; set; }

		public double DrawerLength { get; set; }

		public SideDrawerTransitionType DrawerTransitionType { get; set; }

		void Arrange()
		{
			_layout.Children.Clear();
			if (MainContent != null)
			{
				MainContent.VerticalOptions = LayoutOptions.FillAndExpand;
				_layout.Children.Add(MainContent);
			}
			if (IsOpen && DrawerContent != null)
			{
				DrawerContent.HeightRequest = DrawerLength;
				_layout.Children.Add(DrawerContent);
			}
		}
	}
}
