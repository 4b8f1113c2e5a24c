/*
 * Hosts a content view's inner content in the page's Placeholder and takes over that view's
 * binding context. Each time the page appears, it awaits Activated on a bound view model.
 */
using DorvaLix.Core.ViewModels;
using Xamarin.Forms;

namespace Elravan.Mobile.View
{
    public partial class ViewPage : ContentPage
    {
        public ViewPage(ContentView content)
        {
            InitializeComponent();

            Placeholder.Children.Add(content.Content ?? content);
            BindingContext = content.BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is ViewModelBase viewModel)
            {
                await viewModel.Activated(null);
            }
        }
    }
}
