/*
 * Builds a flyout page bound to the shared FrameModel.Current, with a detail pane holding a
 * navigation stack that starts at the EBook page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Elravan.Mobile.ViewModel.Private;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameFull : FlyoutPage
    {
        public FrameFull()
        {
            InitializeComponent();
            FrameModel frameModel = FrameModel.Current;

            base.BindingContext = frameModel;

            Detail = new CustomNavigationPage(new EBook());

            // This must follow the Detail assignment, so the shared model gets the navigation of
            // the page just created.
            FrameModel.Current.Navigation = Detail.Navigation;
        }
    }
}
