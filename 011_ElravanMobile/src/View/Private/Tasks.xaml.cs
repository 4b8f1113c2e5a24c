/*
 * Tasks page that binds a NotesContactsModel and, each time it appears, activates the model,
 * showing task, app-start and general messages when the model was not yet activated.
 */
using Elravan.API.Data.Communication;

using Elravan.Mobile.ViewModel.Private;


using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tasks
    {
        #region Private Members

        private readonly NotesContactsModel _model;

        #endregion

        #region Constructors

        public Tasks()
        {
            InitializeComponent();

            SetBackButton(false);

            _model = new NotesContactsModel(null, null);

            BindingContext = _model;
        }

        #endregion

        #region Overrides

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Read before awaiting Activated so the check reflects the model's state prior to this
            // appearance.
            bool displayMessages = !_model.IsActivated;

            await _model.Activated(null);

            if (displayMessages)
            {
                // The areas are combined with bitwise OR, so one call covers all three.
                await Messages.DisplayMessages(MessageAreas.Tasks | MessageAreas.AppStart | MessageAreas.General);
            }
        }

        #endregion
    }
}
