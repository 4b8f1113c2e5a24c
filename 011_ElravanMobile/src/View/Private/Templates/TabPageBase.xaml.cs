using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Templates
{
    /// <summary>
    /// This is the primary page base for all general use pages that require a bottom tab menu. The expected usage is:
    /// 
    ///   * Has a content view into which the content of the non common part of the page is configured.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("ReSharper", "RedundantNameQualifier", Justification = "Some redundancy needed for XAML rendering.")]
    public partial class TabPageBase : ControlTemplate
    {
        /// <summary>
        /// Primary constructor.
        /// </summary>
        public TabPageBase()
        {
            // Builds the drawer and bottom tabs from XAML. The page's content appears through the
            // MainContent presenter inside the drawer's main area, and the tab bar sits in the row
            // below.
            InitializeComponent();
        }
    }
}
