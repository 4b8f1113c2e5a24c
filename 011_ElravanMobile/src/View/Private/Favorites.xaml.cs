/*
 * Code-behind for a favorites page that binds one FavoritesModel, activates it each time the page
 * appears, and shows favorites-area messages when the model was not yet activated.
 */
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Favorites : CustomContentPage
    {
        private readonly FavoritesModel _model;

        public Favorites()
        {
            InitializeComponent();

            _model = new FavoritesModel();
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetBackButton(true);

            // Read before awaiting Activated, so the decision reflects the model's state prior to
            // this appearance.
            var displayMessages = !_model.IsActivated;

            await _model.Activated();

            if (displayMessages)
            {
                await Messages.DisplayMessages(API.Data.Communication.MessageAreas.Favorites);
            }
        }
    }
}
