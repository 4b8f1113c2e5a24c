/*
 * Shows a page bound to a view model built from the listing wrapper passed in. Each time the page
 * appears it awaits the model's activation, then shows the NotesContacts messages only if the
 * model was not already activated beforehand.
 */
using DorvaLix.Core.ViewModels;
using Elravan.API.Data.Communication;
using Elravan.Mobile.View.Private.Controls;
using Elravan.Mobile.ViewModel.Private;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesContacts : CustomContentPage
    {
        private readonly NotesContactsModel _model;

        public NotesContacts(ListingWrapper wrapper)
        {
            InitializeComponent();

            _model = new NotesContactsModel(wrapper);
            BindingContext = _model;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Read before awaiting Activated, so the check reflects the state prior to this
            // activation.
            var displayMessages = !_model.IsActivated;
            await _model.Activated();

            if (displayMessages)
            {
                await Messages.DisplayMessages(MessageAreas.NotesContacts);
            }

        }

    }
}
