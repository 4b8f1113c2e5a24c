using Elravan.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Accounting
{
    public partial class InvoiceEditor : DialogPage
    {
        /// <summary>
        /// Behaviour lives in the XAML bindings; this type only loads the markup.
        /// </summary>
        public InvoiceEditor()
        {
            // Needed before any named element or binding in the XAML exists.
            InitializeComponent();
        }
    }
}
