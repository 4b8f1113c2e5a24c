/*
 * Home view model that lists the shared frame's tile items.
 */
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Model;
using System.Threading.Tasks;


namespace Elravan.Mobile.ViewModel.Private
{
  public class HomeModel : CollectionViewModel<NavigationItem>
  {
    public HomeModel() : base(new CommandCreator())
    {
    }

    public override async Task Activated(object sender = null)
    {
      if (!IsActivated)
      {
        // Copied once on first activation; later changes to the tabs do not reach this list.
        foreach (var item in FrameModel.Current.Tiles)
          Items.Add(item);

        IsActivated = true;
      }

      // All done
      await base.Activated(sender);
    }
  }
}
