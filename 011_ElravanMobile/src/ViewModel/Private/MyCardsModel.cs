/*
 * View model that only sets its Title to My Cards.
 */
using DorvaLix.Core.ViewModels;

namespace Elravan.Mobile.ViewModel.Private
{
  public class MyCardsModel : ViewModelBase
  {
    public MyCardsModel()
    {
      Title = "My Cards";
    }
  }
}
