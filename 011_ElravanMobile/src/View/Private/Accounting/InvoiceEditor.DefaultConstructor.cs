using Elravan.Mobile.ViewModel;
using Elravan.Mobile.ViewModel.Private.Accounting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Accounting
{
    public partial class InvoiceEditor : DialogPage
    {
        /// <summary>
        /// An editor for a new invoice with no listing; like the other constructors it sets the
        /// model that OnAppearing activates.
        /// </summary>
        public InvoiceEditor()
        {
            // Needed before any named element or binding in the XAML exists.
            InitializeComponent();
            _model = new InvoiceEditorModel(null, null);
            BindingContext = _model;
        }
    }
}
