/*
 * Builds a tappable menu from the shared frame model's grouped items, with one table section per
 * group and one icon-and-name row per item. Each row keeps its navigation item as its binding
 * context, so the tap handler can get the item back and run its command.
 */
using System;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class More : CustomContentPage
    {
        public More()
        {
            InitializeComponent();
            BindingContext = FrameModel.Current;
            foreach (var group in FrameModel.Current.Items)
            {
                TableSection section = new TableSection(group.GroupName);
                foreach (var item in group)
                {
                    StackLayout content = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = new Thickness(Settings.DefaultPadding) };
                    // The icon and the name both request a height of 35 and are centered
                    // vertically, so they line up in the horizontal row.
                    content.Children.Add(new DorvaLix.Xamarin.Forms.UI.FontAwesomeLabel() { Text = item.Icon, Margin = new Thickness(0, 3, 0, 0), HeightRequest = 35, VerticalTextAlignment = TextAlignment.Center });
                    content.Children.Add(new Label() { Text = item.ItemName, HeightRequest = 35, VerticalTextAlignment = TextAlignment.Center });
                    var cell = new ViewCell() { BindingContext = item, View = content };
                    cell.Tapped += Cell_Tapped;
                    section.Add(cell);
                }
                Menu.Root.Add(section);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetBackButton(false);
        }
        private void Cell_Tapped(object sender, EventArgs e)
        {
            var cell = sender as ViewCell;
            if (cell != null)
            {
                // If the binding context is not a NavigationItem, the cast gives null and the tap
                // is ignored.
                DorvaLix.Core.ViewModels.NavigationItem item = cell.BindingContext as DorvaLix.Core.ViewModels.NavigationItem;
                if (item != null)
                {
                    // The item is passed as the command parameter, and the command runs only if
                    // CanExecute accepts it.
                    if (item.Command.CanExecute(item))
                    {
                        item.Command.Execute(item);
                    }
                }
            }
        }
    }
}
