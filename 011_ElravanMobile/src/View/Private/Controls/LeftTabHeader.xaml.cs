/*
 * A content view showing one header text, assigned from the constructor argument once the XAML
 * components are loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeftTabHeader : ContentView
    {
        public LeftTabHeader(string headerText)
        {
            InitializeComponent();
            HeaderText.Text = headerText;
        }
    }
}
