/*
 * Lays out a page as a one-row grid: main content fills the star-sized left column, a 1-unit
 * separator sits in the middle, and detail content goes in the right column. Setting MainContent
 * or DetailContent swaps that view into its column through SetContent. Each size change shows the
 * separator and detail column only in landscape on non-phone devices.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.View.Private.Controls 
{
	/// <summary>
	/// Child elements written in XAML go to MainContent.
	/// </summary>
	[ContentProperty(nameof(MainContent))]
	public class TwoColumnPageBase : CustomContentPage 
	{
		private readonly Grid _grid;
		private readonly BoxView _separator;

		public static readonly BindableProperty MainContentProperty = BindableProperty.Create(
				nameof(MainContent),
				typeof(Xamarin.Forms.View),
				typeof(TwoColumnPageBase),
				propertyChanged: (b, o, n) => ((TwoColumnPageBase)b).SetContent(o, n, true));

		public static readonly BindableProperty DetailContentProperty = BindableProperty.Create(
				nameof(DetailContent),
				typeof(Xamarin.Forms.View),
				typeof(TwoColumnPageBase),
				propertyChanged: (b, o, n) => ((TwoColumnPageBase)b).SetContent(o, n, false));

		public Xamarin.Forms.View MainContent
		{
			get => (Xamarin.Forms.View)GetValue(MainContentProperty);
			set => SetValue(MainContentProperty, value);
		}

		public Xamarin.Forms.View DetailContent
		{
			get => (Xamarin.Forms.View)GetValue(DetailContentProperty);
			set => SetValue(DetailContentProperty, value);
		}

		public TwoColumnPageBase() 
		{
			_grid = new Grid {ColumnSpacing = 0, RowSpacing = 0};

			// Setup the 3-column layout
			_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star});
			_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 1}); // Separator
			// The detail column starts Auto-sized; the size handler gives it a star width once
			// DetailContent is set.
			_grid.ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Auto});

			_grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			_separator = new BoxView { BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"], WidthRequest = 1 };
			_grid.Children.Add(_separator, 1, 0);

			Content = _grid;

			SizeChanged += TwoColumnPageBase_SizeChanged;
		}

		protected virtual void SetContent(object oldValue, object newValue, bool isMainContent)
		{
			// The previous view is removed first so that a replaced view does not stay in the grid
			// beside the new one.
			if (oldValue is Xamarin.Forms.View oldView && _grid.Children.Contains(oldView))
				_grid.Children.Remove(oldView);

			if (newValue is Xamarin.Forms.View newView)
				_grid.Children.Add(newView, isMainContent ? 0 : 2, 0);
		}

		private void TwoColumnPageBase_SizeChanged(object sender, System.EventArgs e)
		{
			var orientation = DeviceDisplay.MainDisplayInfo.Orientation;
			// Phones never show the detail column, whatever the orientation.
			bool visible = orientation == DisplayOrientation.Landscape && !Settings.IsPhone;

			// Only show the separator & column if we are in landscape
			_separator.IsVisible = visible;
			if (DetailContent != null)
			{
				DetailContent.IsVisible = visible;
				// When visible, 0.7 star beside the main column's 1 star gives the detail column
				// 0.7/1.7, about 41%, of the width left after the separator. When hidden, it
				// collapses to 0.
				_grid.ColumnDefinitions[2].Width = new GridLength(visible ? 0.7 : 0, GridUnitType.Star);
			}
		}
	}
}
