/*
 * Creates the home page model as the binding context, then stamps one tile from the TileTemplate
 * resource per navigation item into the Tiles grid, filling each row left to right.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentView
    {
        private ViewModel.Private.HomeModel Model;
        public Home()
        {
            InitializeComponent();
            Model = new ViewModel.Private.HomeModel();
            BindingContext = Model;

            int GridColumns = Tiles.ColumnDefinitions.Count;
            int count = 0;
            foreach (DorvaLix.Core.ViewModels.NavigationItem item in Model.Items)
            {
                Xamarin.Forms.View uiItem = ((ControlTemplate)Resources["TileTemplate"]).CreateContent() as Xamarin.Forms.View;
                uiItem.BindingContext = item;
                // Tiles are placed row by row: with 3 columns, the fifth item (count 4) lands in
                // column 1, row 1.
                Tiles.Children.Add(uiItem, count % GridColumns, count / GridColumns);
                count++;
            }
        }
    }

}
