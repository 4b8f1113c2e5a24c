/*
 * A tappable control that places caller-supplied content in its stack and restyles its button from
 * a view model. When the binding context is an IActionsViewModel, it listens for
 * AreActionsDisplayed changes and updates the button on the main thread. A tap raises Tapped if
 * anyone subscribed; otherwise it flips that flag on the model, which triggers the restyle.
 */
using Elravan.API.Models;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Elravan.Mobile.View.Private.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActionButton : ContentView
	{
		public ActionButton()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext is IActionsViewModel model)
			{
				model.PropertyChanged += Model_PropertyChanged;
			}
		}

		public event EventHandler Tapped;

		public static readonly BindableProperty ButtonContentProperty = BindableProperty.Create("ButtonContent", typeof(Xamarin.Forms.View), typeof(ActionButton), null, BindingMode.OneWay, null, ButtonContent_PropertyChanged);

		public Xamarin.Forms.View ButtonContent
		{
			get { return (Xamarin.Forms.View)GetValue(ButtonContentProperty); }
			set { SetValue(ButtonContentProperty, value); }
		}

		public Telerik.XamarinForms.Primitives.RadPopup ThePopup => Popup;

		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IActionsViewModel.AreActionsDisplayed))
			{
				HandleAreActionsDisplayedChange();
			}
		}

		/// <summary>
		/// Runs on the main thread so MainStack is only edited there; the old view is removed only
		/// if it is still a child, and a null new value just clears it.
		/// </summary>
		private static void ButtonContent_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is ActionButton control)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					if (oldValue is Xamarin.Forms.View oldView && control.MainStack.Children.Contains(oldView))
					{
						control.MainStack.Children.Remove(oldView);
					}

					if (newValue is Xamarin.Forms.View newView)
					{
						control.MainStack.Children.Add(newView);
					}
				});
			}
		}

		private void HandleAreActionsDisplayedChange()
		{
			var context = BindingContext;

			if (context is IActionsViewModel model)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					// Both states pick from a pair of glyphs and resource colours, so the keys
					// DarkRed, RedInverse and LightTextColor must be defined in the application
					// resources.
					Button.Text = model.AreActionsDisplayed ? "\uf053" : "\uf054";
					Button.BackgroundColor = model.AreActionsDisplayed ? (Color)Application.Current.Resources["DarkRed"] : Color.Default;
					Button.TextColor = model.AreActionsDisplayed ? (Color)Application.Current.Resources["RedInverse"] : (Color)Application.Current.Resources["LightTextColor"];
				});
			}
		}

		/// <summary>
		/// Any Tapped subscriber takes over the tap entirely, and the model flag is then left
		/// unchanged.
		/// </summary>
		private void TapBehavior_OnTapped(object sender, EventArgs e)
		{
			if (Tapped == null)
			{
				if (BindingContext is IActionsViewModel model)
				{
					model.AreActionsDisplayed = !model.AreActionsDisplayed;
				}
			}
			else
			{
				Tapped(this, EventArgs.Empty);
			}
		}
	}
}
