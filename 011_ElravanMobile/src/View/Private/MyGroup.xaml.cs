/*
 * Shows one card group's page, backed by a MyGroupModel built from that group; each tapped card is
 * handed to the model's view command.
 */
using Elravan.API.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Specialized;
using System;
using DorvaLix.Xamarin.Forms;
using Elravan.Mobile.ViewModel.Private;

namespace Elravan.Mobile.View.Private
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyGroup : ContentPage
	{
		private readonly MyGroupModel _model;
		public MyGroup (IUserCardGroup group)
		{
			InitializeComponent ();

			_model = new MyGroupModel(group);
			BindingContext = _model;
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing();

			// Runs every time the page appears, not only the first time.
			await _model.Activated(null);
		}

		private void ItemList_OnSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if(e.NewItems != null && e.NewItems.Count > 0)
			{
				// A selected item that is not an ICard becomes null and is still passed to
				// CanExecute.
				var card = e.NewItems[0] as ICard;
				if (_model.ViewCardCommand.CanExecute(card))
				{
					_model.ViewCardCommand.Execute(card);
				}

				// Clears the selection so the same card can be tapped again.
				ItemList.SelectedItem = null;
			}
		}
	}
}
