// Stand-in for Telerik UI for Xamarin's RadPopup (Telerik.XamarinForms.Primitives): opening shows
// its content on a modal page over the current one (the outside colour as its background);
// closing, or the page being dismissed, closes it. Attached to a view with RadPopup.Popup it
// takes that view's binding context, and its content's parents lead through it to that view;
// unattached it does not open.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
	public enum PlacementMode { Bottom, Center }

	public enum PopupAnimationType { Fade, FadeIn = Fade }

	[ContentProperty(nameof(Content))]
	public class RadPopup : Element
	{
		public static readonly BindableProperty PopupProperty =
			BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null, propertyChanged: OnPopupAttached);
		public static readonly BindableProperty IsOpenProperty =
			BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadPopup), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadPopup)b).OnIsOpenChanged((bool)n));
		public static readonly BindableProperty ContentProperty =
			BindableProperty.Create(nameof(Content), typeof(View), typeof(RadPopup), null, propertyChanged: (b, o, n) => ((RadPopup)b).OnBindingContextChanged());

		ContentPage _page;
		BindableObject _target;

		public static RadPopup GetPopup(BindableObject target) => (RadPopup)target.GetValue(PopupProperty);

		public static void SetPopup(BindableObject target, RadPopup popup) => target.SetValue(PopupProperty, popup);

		public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

		public PlacementMode Placement { get; set; }

		public PopupAnimationType AnimationType { get; set; }

		public Color OutsideBackgroundColor { get; set; } = Color.Transparent;

		static void OnPopupAttached(BindableObject target, object oldValue, object newValue)
		{
			if (newValue is RadPopup popup)
			{
				popup._target = target;
				popup.BindingContext = target.BindingContext;
				popup.Parent = target as Element;
				// BindingContextChanged also follows a context inherited from the parent.
				target.BindingContextChanged += (s, e) =>
				{
					if (GetPopup(target) == popup)
						popup.BindingContext = target.BindingContext;
				};
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (Content != null)
				SetInheritedBindingContext(Content, BindingContext);
		}

		void OnIsOpenChanged(bool open)
		{
			var navigation = Application.Current?.MainPage?.Navigation;
			// A popup shows only once it is attached to an element of a page.
			if (navigation == null || _target == null)
				return;
			if (open && _page == null)
			{
				_page = new ContentPage { BackgroundColor = OutsideBackgroundColor, Content = Content, BindingContext = BindingContext };
				KeepContent();
				_page.Disappearing += (s, e) => { _page = null; IsOpen = false; };
				navigation.PushModalAsync(_page, false);
			}
			else if (!open && _page != null)
			{
				var page = _page;
				_page = null;
				if (navigation.ModalStack.Count > 0 && navigation.ModalStack[navigation.ModalStack.Count - 1] == page)
					navigation.PopModalAsync(false);
				page.Content = null;
				KeepContent();
			}
		}

		void KeepContent()
		{
			if (Content != null)
				Content.Parent = this;
		}
	}
}
