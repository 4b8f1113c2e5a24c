// Stand-in for Telerik UI for Xamarin's RadDataGrid (Telerik.XamarinForms.DataGrid, a paid product
// not served here): a header row and one row per item, each cell realized from its template
// column's cell template with the item as binding context; rows follow the items' changes.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
	public enum GridLinesVisibility { None, Horizontal }

	public enum DataGridUserFilterMode { Disabled }

	public enum DataGridUserGroupMode { Disabled }

	public enum DataGridUserSortMode { Single }

	public enum DataGridColumnSizeMode { Fixed, Stretch }

	public class DataGridColumnHeaderStyle : BindableObject
	{
		public Color BackgroundColor { get; set; }

		public Color BorderColor { get; set; }

		public Thickness BorderThickness { get; set; }

		public Thickness TextMargin { get; set; }

		public Color OptionsButtonTextColor { get; set; }

		public double OptionsButtonFontSize { get; set; }
	}

	public class DataGridTemplateColumn : BindableObject
	{
		public string HeaderText { get; set; }

		public DataGridColumnSizeMode SizeMode { get; set; }

		public double Width { get; set; }

		public bool CanUserSort { get; set; }

		/// <summary>
		/// Row never reads this style, so headers get no background, border or text margin from it
		/// in this stub, unlike Telerik's grid.
		/// </summary>
		public DataGridColumnHeaderStyle HeaderStyle { get; set; }

		public DataTemplate CellContentTemplate { get; set; }

		public DataTemplate HeaderContentTemplate { get; set; }

		internal ColumnDefinition Definition() =>
			new ColumnDefinition { Width = SizeMode == DataGridColumnSizeMode.Fixed ? new GridLength(Width) : GridLength.Star };
	}

	public class RadDataGrid : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadDataGrid), null, propertyChanged: (b, o, n) => ((RadDataGrid)b).OnItemsSourceChanged(o, n));
		/// <summary>
		/// Grid line settings here and in the next two properties are stored but never drawn, so
		/// rows show no lines in this stub, unlike Telerik's RadDataGrid, which draws lines between
		/// rows when this is Horizontal.
		/// </summary>
		public static readonly BindableProperty GridLinesVisibilityProperty =
			BindableProperty.Create(nameof(GridLinesVisibility), typeof(GridLinesVisibility), typeof(RadDataGrid), GridLinesVisibility.None);
		public static readonly BindableProperty GridLinesThicknessProperty =
			BindableProperty.Create(nameof(GridLinesThickness), typeof(double), typeof(RadDataGrid), 1d);
		public static readonly BindableProperty GridLinesColorProperty =
			BindableProperty.Create(nameof(GridLinesColor), typeof(Color), typeof(RadDataGrid), Color.Default);
		public static readonly BindableProperty UserFilterModeProperty =
			BindableProperty.Create(nameof(UserFilterMode), typeof(DataGridUserFilterMode), typeof(RadDataGrid), DataGridUserFilterMode.Disabled);
		public static readonly BindableProperty UserGroupModeProperty =
			BindableProperty.Create(nameof(UserGroupMode), typeof(DataGridUserGroupMode), typeof(RadDataGrid), DataGridUserGroupMode.Disabled);

		readonly StackLayout _rows = new StackLayout { Spacing = 0 };

		public RadDataGrid()
		{
			Columns.CollectionChanged += (s, e) => Rebuild();
			Content = new ScrollView { Content = _rows };
		}

		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public GridLinesVisibility GridLinesVisibility { get => (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); set => SetValue(GridLinesVisibilityProperty, value); }
		public double GridLinesThickness { get => (double)GetValue(GridLinesThicknessProperty); set => SetValue(GridLinesThicknessProperty, value); }
		public Color GridLinesColor { get => (Color)GetValue(GridLinesColorProperty); set => SetValue(GridLinesColorProperty, value); }
		public DataGridUserFilterMode UserFilterMode { get => (DataGridUserFilterMode)GetValue(UserFilterModeProperty); set => SetValue(UserFilterModeProperty, value); }
		public DataGridUserGroupMode UserGroupMode { get => (DataGridUserGroupMode)GetValue(UserGroupModeProperty); set => SetValue(UserGroupModeProperty, value); }

		/// <summary>
		/// Never read, so only columns added to Columns appear in this stub, unlike Telerik's grid,
		/// which adds a column for each item property when this is true.
		/// </summary>
		public bool AutoGenerateColumns { get; set; }

		public DataGridUserSortMode UserSortMode { get; set; }

		public ObservableCollection<DataGridTemplateColumn> Columns { get; } = new ObservableCollection<DataGridTemplateColumn>();

		void OnItemsSourceChanged(object oldItems, object newItems)
		{
			if (oldItems is INotifyCollectionChanged oldNotify)
				oldNotify.CollectionChanged -= OnItemsChanged;
			if (newItems is INotifyCollectionChanged newNotify)
				newNotify.CollectionChanged += OnItemsChanged;
			Rebuild();
		}

		void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

		void Rebuild()
		{
			_rows.Children.Clear();
			_rows.Children.Add(Row(null, true));
			if (ItemsSource == null)
				return;
			foreach (var item in ItemsSource)
				_rows.Children.Add(Row(item, false));
		}

		Grid Row(object item, bool header)
		{
			var row = new Grid { ColumnSpacing = 0 };
			for (var i = 0; i < Columns.Count; i++)
			{
				var column = Columns[i];
				row.ColumnDefinitions.Add(column.Definition());
				View cell;
				if (header)
					cell = column.HeaderContentTemplate?.CreateContent() as View ?? new Label { Text = column.HeaderText, FontAttributes = FontAttributes.Bold };
				else
				{
					cell = column.CellContentTemplate?.CreateContent() as View ?? new Label();
					cell.BindingContext = item;
				}
				Grid.SetColumn(cell, i);
				row.Children.Add(cell);
			}
			return row;
		}
	}
}
