/*
 * Lays out one templated view per ItemsSource item in a grid whose column count follows its
 * allocated width. Setting ItemsSource builds the views into a private list and resets the cached
 * size and the columns. Each later size allocation picks a column count from MinimumColumnWidth
 * and MaximumColumnWidth; when that count differs from the current one, it rebuilds the columns,
 * rows and children from the list. Only ItemsSource changes trigger a rebuild, so ItemTemplate
 * must already be set when ItemsSource is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI {
    public class ResponsiveGrid : Grid {
        /// <summary>
        /// Size from the last OnSizeAllocated pass. A value of -1 marks it stale, so the next pass
        /// cannot match it and recomputes.
        /// </summary>
        private double _width, _height;

        #region Fields and Properties

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create<ResponsiveGrid, IEnumerable>(r => r.ItemsSource, null);

        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create<ResponsiveGrid, DataTemplate>(r => r.ItemTemplate, null);

        public DataTemplate ItemTemplate {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Together with MaximumColumnWidth (default 200), this gives the width band a column may
        /// take.
        /// </summary>
        public static readonly BindableProperty MinimumColumnWidthProperty =
            BindableProperty.Create<ResponsiveGrid, double>(r => r.MinimumColumnWidth, 150);

        public double MinimumColumnWidth {
            get { return (double)GetValue(MinimumColumnWidthProperty); }
            set { SetValue(MinimumColumnWidthProperty, value); }
        }

        public static readonly BindableProperty MaximumColumnWidthProperty =
            BindableProperty.Create<ResponsiveGrid, double>(r => r.MaximumColumnWidth, 200);

        public double MaximumColumnWidth {
            get { return (double)GetValue(MaximumColumnWidthProperty); }
            set { SetValue(MaximumColumnWidthProperty, value); }
        }

        #endregion

        /// <summary>
        /// Reacts only to ItemsSource; the base implementation still runs for every property.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null) {
            if (propertyName == ItemsSourceProperty.PropertyName) {
                CreateCells();
            }
            base.OnPropertyChanged(propertyName);
        }

        protected virtual void CreateCells() {
            _cells.Clear();
            // A null ItemsSource or ItemTemplate leaves no cells.
            if (ItemsSource != null && ItemTemplate != null)
            foreach (var i in ItemsSource) {
                // Each item gets its own view from the template, with the item as its
                // BindingContext.
                var v = (View)ItemTemplate.CreateContent();
                if (v != null)
                    v.BindingContext = i;
                _cells.Add(v);
            }
            // Clearing the cached size and the columns makes the next OnSizeAllocated pass
            // recompute and re-place cells, even at the same size and column count.
            _width = _height = -1;
            ColumnDefinitions.Clear();
            // Forces layout only when the grid is already sized; otherwise the first size
            // allocation places the cells.
            if (Width > 0 && Height > 0)
                ForceLayout();
        }

        /// <summary>
        /// Templated views in ItemsSource order; children are re-added from this list on each
        /// re-placement.
        /// </summary>
        private List<View> _cells = new List<View>();

        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            // Skips the work when the size matches the last pass.
            if (_width == width && _height == height) return;
            _width = width;
            _height = height;
            var numberOfColumns = 0;
            // Picks the smallest n from 1 to 99 with width/n inside the band. For width 500, band
            // 150–200: 500 and 250 are too wide, 166.7 fits, so 3 columns. For width 420: 210 is
            // too wide and 140 too narrow, so no n fits.
            for (double n = 1; n < 100; n++) {
                if ((_width / n) >= MinimumColumnWidth &&
                    (_width / n) <= MaximumColumnWidth) {
                    numberOfColumns = (int)n;
                    break;
                }
            }
            // When no n fits, as with width 420 or any width under the minimum, one column is
            // used.
            if (numberOfColumns < 1) numberOfColumns = 1;
            // Cells are placed only when the column count changes; CreateCells clears the columns so
            // new items are placed on the next layout.
            if (numberOfColumns == ColumnDefinitions.Count) return;
            // Ceiling division: 7 cells over 3 columns gives 2 plus 1, so 3 rows.
            var numberOfRows = _cells.Count / numberOfColumns;
            if (_cells.Count % numberOfColumns != 0) numberOfRows++;
            // Removes the old placements; the same view instances are added back below at new
            // positions.
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            for (var i = 0; i < numberOfColumns; i++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (var i = 0; i < numberOfRows; i++)
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var index = 0;
            var column = 0;
            var row = 0;
            while (index < _cells.Count) {
                if (column >= numberOfColumns) {
                    column = 0;
                    row++;
                }
                // Fills row by row: with 3 columns, cell 3 wraps to column 0 of row 1.
                Children.Add(_cells[index], column, row);
                index++;
                column++;
            }
        }
    }
}
