using System.Diagnostics.CodeAnalysis;
using Elravan.API;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Templates
{
    /// <summary>
    /// Used by the primary pages for the portal and pc in walking through chapters. 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("ReSharper", "RedundantNameQualifier", Justification = "Some redundancy needed for XAML rendering.")]
    public partial class PCPageBase : ControlTemplate
    {
        /// <summary>
        /// Primary constructor.
        /// </summary>
        public PCPageBase()
        {
            // Loads the compiled XAML, which holds only a ContentPresenter, so a page using this
            // template shows its own content unchanged with no drawer or tabs.
            InitializeComponent();
        }
    }
}
