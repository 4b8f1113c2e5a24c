/*
 * A Grid that lays caller-supplied Content over a busy panel in the same cell; the panel holds an
 * indicator, a busy message, a not-connected message and a retry button. When the binding context
 * is a ViewModelBase, the grid listens to its PropertyChanged. Changes to the configured busy
 * property or to IsConnected run HandleIsBusy, which chooses between the panel and the content.
 * CanRetry and BusyMessage changes update the button and the label directly. The retry button
 * forwards to RetryCommand.
 */
using DorvaLix.Core.ViewModels;
using System;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
    [ContentProperty("Content")]
    public class BusyTemplate : Grid
    {
        /// <summary>
        /// The support views are built once here and start hidden; the panel is the first child,
        /// and Content later shares its cell, so visibility rather than layout decides which one
        /// shows.
        /// </summary>
        public BusyTemplate()
        {
            //Set row and column spacing to zero.
            ColumnSpacing = 0;
            RowSpacing = 0;

            //Start support views - Busy indicator layout and message, and not connected layout, message
            BusyLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                Spacing = 8,
                IsVisible = false
            };
            Indicator = new RadBusyIndicator()
            {
                IsVisible = false,
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false)
            };
            BusyLayout.Children.Add(Indicator);
            BusyMessage = new Label()
            {
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                IsVisible = false
            };
            BusyLayout.Children.Add(BusyMessage);
            NotConnectedMessage = new Label()
            {
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                IsVisible = false
            };
            BusyLayout.Children.Add(NotConnectedMessage);
            // The default "Retry" text is replaced with RetryText, which may be null, as soon as a
            // ViewModelBase binding context arrives.
            RetryButton = new Button() { HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false), IsVisible = false, Text = "Retry" };
            RetryButton.Clicked += this.RetryButton_Clicked;
            BusyLayout.Children.Add(RetryButton);
            //End support views

            Children.Add(BusyLayout);
        }

        /// <summary>
        /// Defaults to "IsBusy"; this name is matched against PropertyChanged names and read by
        /// reflection in HandleIsBusy.
        /// </summary>
        public static readonly BindableProperty IsBusyPropertyNameProperty =
            BindableProperty.Create("IsBusyPropertyName", typeof(string), typeof(BusyTemplate), "IsBusy", BindingMode.OneWay);
        public string IsBusyPropertyName
        {
            get { return (string)GetValue(IsBusyPropertyNameProperty); }
            set { SetValue(IsBusyPropertyNameProperty, value); }
        }

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create("Content", typeof(View), typeof(BusyTemplate), null, BindingMode.OneWay,
                propertyChanged: (b, o, n) => (b as BusyTemplate).SetContent(o, n));
        /// <summary>
        /// RetryText and NotConnectedText are copied into the button and label only in
        /// OnBindingContextChanged, so a later change shows only after the next context change.
        /// </summary>
        public string RetryText
        {
            get { return (string)GetValue(RetryTextProperty); }
            set { SetValue(RetryTextProperty, value); }
        }

        public string NotConnectedText
        {
            get { return (string)GetValue(NotConnectedTextProperty); }
            set { SetValue(NotConnectedTextProperty, value); }
        }

        public Command RetryCommand
        {
            get { return (Command)GetValue(RetryCommandProperty); }
            set { SetValue(RetryCommandProperty, value); }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Only the constructor adds these views to Children; assigning a new one afterwards
        /// changes what HandleIsBusy updates but not what the grid displays.
        /// </summary>
        public StackLayout BusyLayout
        {
            get { return (StackLayout)GetValue(BusyLayoutProperty); }
            set { SetValue(BusyLayoutProperty, value); }
        }

        public RadBusyIndicator Indicator
        {
            get { return (RadBusyIndicator)GetValue(IndicatorProperty); }
            set { SetValue(IndicatorProperty, value); }
        }

        public Label BusyMessage
        {
            get { return (Label)GetValue(BusyMessageProperty); }
            set { SetValue(BusyMessageProperty, value); }
        }

        public Label NotConnectedMessage
        {
            get { return (Label)GetValue(NotConnectedMessageProperty); }
            set { SetValue(NotConnectedMessageProperty, value); }
        }

        public Button RetryButton
        {
            get { return (Button)GetValue(RetryButtonProperty); }
            set { SetValue(RetryButtonProperty, value); }
        }

        public static readonly BindableProperty BusyLayoutProperty =
            BindableProperty.Create("BusyLayout", typeof(StackLayout), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty RetryButtonProperty =
            BindableProperty.Create("RetryButton", typeof(Button), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty IndicatorProperty =
            BindableProperty.Create("Indicator", typeof(RadBusyIndicator), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty NotConnectedMessageProperty =
            BindableProperty.Create("NotConnectedMessage", typeof(Label), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty BusyMessageProperty =
            BindableProperty.Create("BusyMessage", typeof(Label), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty RetryTextProperty =
            BindableProperty.Create("RetryText", typeof(string), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty NotConnectedTextProperty =
            BindableProperty.Create("NotConnectedText", typeof(string), typeof(BusyTemplate), null, BindingMode.OneWay);
        public static readonly BindableProperty RetryCommandProperty =
            BindableProperty.Create("RetryCommand", typeof(Command), typeof(BusyTemplate), null, BindingMode.OneWay);

        /// <summary>
        /// The old view is removed before the new one is placed at row 0, column 0; a null new
        /// value only removes.
        /// </summary>
        protected virtual void SetContent(object oldValue, object newValue)
        {
            if (oldValue is View oldContent)
            {
                Children.Remove(oldContent);
            }

            if (newValue is View newContent)
            {
                Children.Add(newContent, 0, 0);
            }
        }

        /// <summary>
        /// HandleIsBusy is not called here, so the panel stays as the constructor left it until the
        /// model raises a relevant property change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is ViewModelBase model)
            {
                RetryButton.Text = RetryText;
                NotConnectedMessage.Text = NotConnectedText;
                model.PropertyChanged += Model_PropertyChanged;
            }
        }

        protected virtual void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler reads the current BindingContext rather than the sender, so an event
            // from any model it is attached to acts on the current model.
            if (BindingContext is ViewModelBase model)
            {
                // The busy name is checked first, so if it is set to a name such as IsConnected,
                // the switch below never sees that name.
                if (e.PropertyName == IsBusyPropertyName)
                {
                    HandleIsBusy(model);
                }
                else
                {
                    switch (e.PropertyName)
                    {
                        case nameof(model.IsConnected):
                            HandleIsBusy(model);
                            break;
                        case nameof(model.CanRetry):
                            // Sets both visibility and enabled state; a later HandleIsBusy call
                            // can overwrite the visibility.
                            RetryButton.IsVisible = RetryButton.IsEnabled = model.CanRetry;
                            break;
                        case nameof(model.BusyMessage):
                            BusyMessage.Text = model.BusyMessage;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Works out isBusy in steps. The reflected busy value is used, or true if no such property
        /// exists. ShowBusyIndicator forces it false. Missing connectivity that the model needs
        /// forces it true and marks the view disconnected. For example, when IsBusy is true and the
        /// model is connected, the panel, indicator and message show, the content hides, and retry
        /// shows only when CanRetry is true. When the model is disconnected and needs connectivity,
        /// only the not-connected message and retry show. When isBusy ends false, only the panel is
        /// hidden and its children keep their last visibility.
        /// </summary>
        protected virtual void HandleIsBusy(ViewModelBase model)
        {
            //grab what the busy property name is on the model instead of just blindy accessing IsBusy
            bool isBusy = true;
            // GetProperty returns null when the model has no public property with this name, which
            // leaves isBusy true.
            var prop = model.GetType().GetProperty(IsBusyPropertyName);
            if (prop != null)
            {
                // The property value must be a bool; any other type makes this cast throw.
                isBusy = (bool)prop.GetValue(model);
            }

            bool isConnected = true;
            if (model.ShowBusyIndicator)
            {
                isBusy = false;
            }

            //Check connectivity.
            if (!model.IsConnected && model.NeedsConnectivity)
            {
                isBusy = true;
                isConnected = false;
            }

            #region Define visibility
            BusyLayout.IsVisible = isBusy;

            if (Content != null)
            {
                Content.IsVisible = !isBusy;
            }

            if (isBusy)
            {
                // The indicator and busy message read model.IsBusy directly, not the property
                // named by IsBusyPropertyName.
                Indicator.IsVisible = Indicator.IsBusy = model.IsBusy && isConnected;
                BusyMessage.IsVisible = model.IsBusy && isConnected;
                NotConnectedMessage.IsVisible = !isConnected;
                RetryButton.IsVisible = !isConnected || (model.IsBusy && model.CanRetry);
            }
            #endregion
        }

        /// <summary>
        /// CanExecute is not consulted here, and a null RetryCommand makes the click do nothing.
        /// </summary>
        protected virtual void RetryButton_Clicked(object sender, EventArgs e)
        {
            RetryCommand?.Execute(null);
        }
    }
}
