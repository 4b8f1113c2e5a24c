/*
 * Builds the bottom tab strip from FrameModel.Current, placing one BottomTab per item of its Tabs
 * side by side in row zero.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elravan.Mobile.ViewModel.Private;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomTabs : ContentView
    {
        public BottomTabs()
        {
            InitializeComponent();

            BindingContext = FrameModel.Current;
            CreateTabs();
        }

        private void CreateTabs()
        {
            int tabIndex = 0;
            foreach (var item in FrameModel.Current.Tabs)
            {
                // The column is the item's position in Tabs, so the tab order follows the list
                // order.
                Tabs.Children.Add(new BottomTab() { BindingContext = item }, tabIndex++, 0);
            }
        }
    }
}
