using Xamarin.Forms;

namespace Elravan.Mobile.View.Private.Accounting
{
	/// <summary>
	/// One payment row of the invoice editor: read-only with edit and delete icons, or the edit
	/// fields while the payment is being edited.
	/// </summary>
	public partial class InvoiceEditorPayment : ContentView
	{
		public InvoiceEditorPayment()
		{
			InitializeComponent();
		}
	}
}
