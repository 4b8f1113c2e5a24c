/*
 * Runs the tapped element's navigation item command, passing that item as its parameter, only when
 * the command allows it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaLix.Core.ViewModels;

namespace Elravan.Mobile.View.Private.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LeftTab : ContentView
	{
		public LeftTab()
		{
			InitializeComponent();
		}

		private void LeftTab_OnTapped(object sender, EventArgs e)
		{
			var view = sender as Xamarin.Forms.View;
			// Taps whose sender is not a View or whose binding context is not a NavigationItem are
			// ignored.
			if (view?.BindingContext is NavigationItem navItem)
				if (navItem.Command.CanExecute(navItem))
					navItem.Command.Execute(navItem);
		}
	}
}
