/*
 * An EBookResults page whose binding context is a NewspapersModel built from the given city, with
 * the toggle added after binding.
 */
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.BookHelpers
{
    public class NewspapersForState : EBookResults
    {
        public NewspapersForState(Elravan.API.Data.ICity city) : base(null, false)
        {
            _model = new Elravan.Mobile.ViewModel.Private.BookHelpers.NewspapersModel(city);
            BindingContext = _model;
            AddToggle();
        }
    }
}
