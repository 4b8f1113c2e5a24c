/*
 * Tablet view model that activates its left and right child models in turn, each awaited and given
 * the same sender, then itself; a null pane is skipped.
 */
using DorvaLix.Core.ViewModels;
using System.Threading.Tasks;

namespace Elravan.Mobile.ViewModel.Private.Tablet
{
    public class TwoColumnModel : ViewModelBase
    {
        public ViewModelBase LeftModel { get; set; }
        public ViewModelBase RightModel { get; set; }

        public override async Task Activated(object sender = null)
        {
            if (LeftModel != null)
            {
                await LeftModel.Activated(sender);
            }
            if (RightModel != null)
            {
                await RightModel.Activated(sender);
            }
            await base.Activated(sender);
        }
    }
}
