using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elravan.Couchbase;

namespace Elravan.Mobile.View.Private.Accounting
{
    /// <summary>
    /// Compiled XAML is checked at build time, so layout errors fail the build.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("View\\Private\\Accounting\\InvoiceEditor.xaml")]
    public partial class InvoiceEditor : DialogPage
    {
    }
}
