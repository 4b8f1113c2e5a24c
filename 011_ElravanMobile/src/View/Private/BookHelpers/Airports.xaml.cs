/*
 * Shows a city's airports through an AirportsModel bound as the binding context; ShowAsPopup wraps
 * the view under a title label in a bordered popup and opens it once the model has been activated.
 */
using System;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.BookHelpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Airports : ContentView
	{
        /// <summary>
        /// Created once per view and shared by the tap handler and the popup logic.
        /// </summary>
        private readonly AirportsModel _model;

        public Airports(ICity city)
		{
			InitializeComponent();

            _model = new AirportsModel(city);
            BindingContext = _model;
        }

        /// <summary>
        /// Tapping forwards to the model's show-all command with a null parameter.
        /// </summary>
        void ExpandCollapse_Tapped(Object sender, EventArgs e)
        {
            _model.ShowAllCommand.Execute(null);
        }

        public void ShowAsPopup()
        {
            BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];

            var container = new StackLayout
            {
                Spacing = 0
            };
            
            var title = new Label
            {
                Padding = new Thickness(5),
                BackgroundColor = (Color)Application.Current.Resources["Red"],
                TextColor = (Color)Application.Current.Resources["RedInverse"],
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill
            };

            container.Children.Add(title);
            // This view becomes a child of the stack below the title, so the popup shows the title
            // above the list.
            container.Children.Add(this);

            var popup = new RadPopup
            {
                OutsideBackgroundColor = Color.FromHex("#6F000000"),
                AnimationType = PopupAnimationType.FadeIn,
                Placement = PlacementMode.Center,
                Content = new RadBorder
                {
                    CornerRadius = 5,
                    BorderColor = (Color)Application.Current.Resources["Red"],
                    BorderThickness = 1,
                    Content = container
                }
            };

            // Activation is awaited first so the title copied next reflects the activated model
            // and the popup opens with its text already set.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await _model.Activated(null);

                title.Text = _model.Title;
                // The popup is attached to App.CurrentPage before IsOpen is set.
                RadPopup.SetPopup(App.CurrentPage, popup);
                popup.IsOpen = true;
            });
        }
    }
}
