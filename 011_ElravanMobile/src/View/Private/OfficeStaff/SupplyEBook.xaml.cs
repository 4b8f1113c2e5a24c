/*
 * Page code that binds a view model built from an optional listing id and, on each appearance,
 * activates it, focusing SelectedUser when it was not yet activated and showing any failure as the
 * busy message.
 */
using System;
using Elravan.Mobile.ViewModel.OfficeStaff;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.OfficeStaff
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SupplyEBook : CustomContentPage
    {
        private readonly SupplyEBookModel _model;

        public SupplyEBook(Guid? listingId)
        {
            this.InitializeComponent();

            this._model = new SupplyEBookModel(listingId ?? Guid.Empty);
            this.BindingContext = this._model;
        }

	    protected override async void OnAppearing()
	    {
	        base.OnAppearing();

            try
			{
				// Captured before the await so the focus choice reflects the state on entry.
				var activated = _model.IsActivated;
				await _model.Activated(this);

				if (activated == false)
				{
					SelectedUser.Focus();
				}
			}
			catch (Exception x)
			{
				_model.BusyMessage = x.Message;
			}
		}
	}
}
