using System.Linq;
using DorvaLix.Xamarin.Forms.UI;
using Elravan.API.Models.Accounting;
using Elravan.API.Search;
using Xamarin.Forms;
using Elravan.Couchbase;
using Elravan.Mobile.ViewModel.Private.Accounting;
using Header = Elravan.Couchbase.Accounting.Header;

namespace Elravan.Mobile.View.Private.Accounting
{
	public partial class InvoiceEditor : DialogPage
	{
		/// <summary>
		/// View model created once per page and set as the binding context; each constructor must
		/// assign it before OnAppearing calls Activated.
		/// </summary>
		readonly InvoiceEditorModel _model;


		public InvoiceEditor (Header invoice) : base(true)
		{
			InitializeComponent ();

			_model = new InvoiceEditorModel(invoice, invoice?.CardGuid);

			BindingContext = _model;
		}

		public InvoiceEditor (System.Guid? listingId) : base(true)
		{
			InitializeComponent ();
			_model = new InvoiceEditorModel(null, listingId);
			
			BindingContext = _model;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await _model.Activated();
		}

		void ProductDescription_OnItemsNeeded (object sender, EntryItemsNeededEventArgs e)
		{
			// Items are added on the main thread after the await, so suggestions can arrive after
			// the handler has returned.
			Device.BeginInvokeOnMainThread(async () =>
			{
				// With no current firm, a fresh random Guid is used, so the product search should
				// match no firm's products and the suggestion list stays empty.
				var options = new ProductOptions() { FirmGuid = Database.Current.FirmId ?? System.Guid.NewGuid() };

				var products = await Database.Current.Core.FindProductsAsync(options);

				foreach (var product in products) {
					e.Items.Add(product.ProductName);
				}
			});
		}

		async void ProductDescription_OnValueChanged(object sender, EntryValueChangedEventArgs e)
		{
			if (sender is BindableObject v)
			{
				if(v.BindingContext is InvoiceEditorLineItemViewModel m)
				{
					if (e.Value is string val)
					{
						// Refresh products cache
						m.NeedProductsCommand.Execute(e.Value);

						// lookup and set amount from products; the cache fills only once its search
						// is done, so the product is looked up by a search awaited here
						var options = new ProductOptions() { FirmGuid = Database.Current.FirmId ?? System.Guid.NewGuid(), ProductName = val };
						var product = (await Database.Current.Core.FindProductsAsync(options)).FirstOrDefault(p => p.ProductName == val);
						// No product name matches exactly: the amount keeps its current value.
						if (product != null)
						{
							// A product without a price sets the amount to 0 rather than leaving
							// the previous amount.
							m.Amount = product.Price ?? 0;
						}
					}
				}
			}
		}
	}
}
