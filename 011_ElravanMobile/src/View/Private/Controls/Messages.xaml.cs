using Elravan.API.Data.Communication;
using System.Threading.Tasks;
using Elravan.Mobile.ViewModel.Private.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// Usage:           This view deals with showing messages to the user, which it does by making a new view that overlays the
//                  existing page.

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Messages : ContentView
    {
        private readonly MessagesModel _model;

        public Messages()
        {
            InitializeComponent();

            // Creating the model and passing it to the context for the messages.
            _model = new MessagesModel();
            // The Dismiss button reaches DismissMessageCommand through this context, by
            // referencing MessagesView.
            BindingContext = _model;
        }

        // When the message control is re-sized, this method is called, and the width and height is updated accordingly.
        protected override void OnSizeAllocated(double width, double height)
        {
            // Calling base size allocated, to ensure we don't cause problems with default behaviour.
            base.OnSizeAllocated(width, height);

            // Calculating the relevant percentage of the screen the messages control should use.
            double percentage = .9;
            // Any idiom not listed keeps the phone value of 0.9, e.g. a width of 1000 gives a
            // 900-wide card on a phone and 650 on a tablet.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    percentage = .9;
                break;

                case TargetIdiom.Tablet:
                    percentage = 0.65;
                break;

                case TargetIdiom.Desktop:
                case TargetIdiom.TV:
                    percentage = 0.4;
                break;
            }

            // Firstly, we need to update the width and height of the carousel.
            Cards.WidthRequest = width * percentage;
            // Leaves 40 units of vertical margin, e.g. a height of 800 gives a carousel height of
            // 760.
            Cards.HeightRequest = height - 40;
        }

        /// <summary>
        /// This method tells the model to load messages from the provided area on the main thread, which updates the HasMessages
        /// boolean on the viewmodel accordingly.
        /// </summary>
        /// <param name="area">The area to find messages from</param>
        /// <returns>If there are messages to display</returns>
        public Task<bool> DisplayMessages(MessageAreas area)
        {
            // The load runs on the main thread because it updates HasMessages, which drives
            // the overlay's IsVisible binding.
            return MainThread.InvokeOnMainThreadAsync(() => _model.GetMessages(area));
        }
    }
}
