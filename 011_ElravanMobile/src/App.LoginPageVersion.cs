/*
 * Starts the app on the login page and builds an error panel whose label, retry button and
 * visibility all bind through Parent.BindingContext to ErrorMessage, RetryCommand and CanRetry.
 */
using System.Collections.Generic;
using Elravan.Couchbase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Application
	{
        public App ()
		{
            // Loads the XAML resources; CreateErrorTemplate looks up its converter and colour by
            // key, so it has to run after this.
            InitializeComponent();

            MainPage = new LoginPage();
		}

        /// <summary>
        /// Builds the error panel shown by templated views: the error message and a retry button.
        /// </summary>
        Xamarin.Forms.View CreateErrorTemplate()
        {
            var layout = new StackLayout { Spacing = 0 };
            // The whole panel shows only while the converter reports ErrorMessage as non-empty.
            layout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Parent.BindingContext.ErrorMessage", converter: (IValueConverter)Resources["NotIsStringEmptyConverter"]));

            var label = new Label
            {
                TextColor = (Color)Resources["DarkRed"],
                LineBreakMode = LineBreakMode.WordWrap
            };
            label.SetBinding(Label.TextProperty, new TemplateBinding("Parent.BindingContext.ErrorMessage"));
            layout.Children.Add(label);

            var button = new Button
            {
                StyleClass = new List<string> { "Red" },
                Text = "Retry"
            };
            button.SetBinding(Button.CommandProperty, new TemplateBinding("Parent.BindingContext.RetryCommand"));
            // The button hides on its own when CanRetry is false, leaving just the message.
            button.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("Parent.BindingContext.CanRetry"));
            layout.Children.Add(button);

            return layout;
        }
    }
}
