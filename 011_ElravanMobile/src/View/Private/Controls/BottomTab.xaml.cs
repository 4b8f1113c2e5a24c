/*
 * Runs the command of the NavigationItem bound to whichever tab element is tapped, on the main
 * thread.
 */
using System;
using System.Threading.Tasks;
using DorvaLix.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomTab : ContentView
    {
        public BottomTab()
        {
            InitializeComponent();
        }

        async void Tab_Tapped(object sender, EventArgs e)
        {
            // Only a View bound to a NavigationItem whose command allows it does anything, with
            // the item passed as its own parameter; the await ends once the call is queued, not
            // once it has run.
            await Task.Run(() => MainThread.BeginInvokeOnMainThread(() => { if (sender is Xamarin.Forms.View view && view.BindingContext is NavigationItem navItem && navItem.Command.CanExecute(navItem)) navItem.Command.Execute(navItem); } ));
        }
    }
}
