/*
 * Displays document search results grouped by city: the options-taking constructor builds a model
 * from the search options and binds it, each appearance activates that model, and a database-open
 * event shows download messages only while the model is not yet activated.
 */
using System;

using Elravan.Mobile.ViewModel.Private;
using Elravan.Document;
using Elravan.Mobile.View.Private.Controls;
using Elravan.API.Data.Communication;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class EBookResultsList : CustomContentPage
	{
		protected EBookResultsListModel _model;

		public EBookResultsList ()
		{
			InitializeComponent ();		
		}

		public EBookResultsList (DocumentSearchOptions options)
		{
			InitializeComponent ();

			// Group the listings by their city.
			ItemsList.GroupDescriptors.Add (new Telerik.XamarinForms.DataControls.ListView.DelegateGroupDescriptor
			{
				KeyExtractor = delegate(object arg)
				{
					// Items that are not ListingWrapper instances get a null group key.
					ViewModel.Private.BookHelpers.ListingWrapper itemGroup = arg as ViewModel.Private.BookHelpers.ListingWrapper;
					return (itemGroup != null) ? itemGroup.City : null;
				}
			});


            if (options != null)
            {
                _model = new EBookResultsListModel(options, true);

				// The handler shows download messages when the model reports the database is open.
				_model.DatabaseIsOpen += _model_DatabaseIsOpen;

                BindingContext = _model;
            }

           
        }

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();

			SetBackButton (true);

			try
			{
				// An exception from activation is shown through the model's BusyMessage instead of
				// escaping this async void method.
				await _model.Activated (this);
			}
			catch (Exception ex)
			{
				_model.BusyMessage = ex.Message;
			}
		}

		void _model_DatabaseIsOpen (object sender, EventArgs e)
		{
			// Once the model is activated, a later database open shows no download messages.
			if (_model.IsActivated) return;

			Messages.DisplayMessages (MessageAreas.Download);
		}
	}
}
