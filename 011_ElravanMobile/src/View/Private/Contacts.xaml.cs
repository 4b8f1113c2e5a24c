/*
 * Shows the contacts page bound to a single ContactsModel created with the page; each time it
 * appears it hides the back button, runs the model's activation on the main thread, and shows
 * Contacts-area messages only if the model was not yet activated.
 */
using Elravan.API.Data.Communication;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contacts : CustomContentPage
    {
        private readonly ContactsModel _model;

        public Contacts()
        {
            InitializeComponent();

            _model = new ContactsModel();
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetBackButton(false);

            // Read before awaiting Activated, so this reflects the model's state before this
            // appearance.
            var displayMessages = !_model.IsActivated;
           
            await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await _model.Activated();
            });

            if (displayMessages)
            {
                await Messages.DisplayMessages(MessageAreas.Contacts);              
            } 
        }
    }
}
