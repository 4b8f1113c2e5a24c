/*
 * Tapping an invoice element fills a shared actions model from that element's bound header and the
 * current database user, then marks the actions as displayed.
 */
using Elravan.Couchbase;
using Elravan.Couchbase.Accounting;
using Elravan.Mobile.ViewModel.Private.Accounting;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoiceView : ContentView
	{
		public InvoiceActionsModel Actions { get; } = new InvoiceActionsModel();

		public InvoiceView()
		{
			InitializeComponent();
		}

		private void Invoice_OnTapped(object sender, EventArgs e)
		{
			if(sender is Element element)
			{
				// Taps on elements not bound to a Header leave the actions unchanged.
				if(element.BindingContext is Header header)
				{
					Actions.PopulateActions(header, Database.Current.User);

					// Set only after populating, so the displayed actions match the tapped header.
					Actions.AreActionsDisplayed = true;
				}
			}
		}
	}
}
