// Stand-in for Telerik UI for Xamarin's RadBusyIndicator (Telerik.XamarinForms.Primitives, a
// paid product not served here): a ContentView that shows a running ActivityIndicator, sized and
// coloured as the animation content, while IsBusy, and its Content otherwise.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
	public enum AnimationType
	{
		Animation1, Animation2, Animation3, Animation4, Animation5,
		Animation6, Animation7, Animation8, Animation9, Animation10
	}

	public class RadBusyIndicator : ContentView
	{
		public static readonly BindableProperty IsBusyProperty =
			BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Update());
		/// <summary>
		/// AnimationType is only stored here: every value shows the same ActivityIndicator, while
		/// Telerik's busy indicator draws a different animation for each.
		/// </summary>
		public static readonly BindableProperty AnimationTypeProperty =
			BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(RadBusyIndicator), AnimationType.Animation1);
		public static readonly BindableProperty AnimationContentColorProperty =
			BindableProperty.Create(nameof(AnimationContentColor), typeof(Color), typeof(RadBusyIndicator), Color.Default, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Update());
		public static readonly BindableProperty AnimationContentWidthRequestProperty =
			BindableProperty.Create(nameof(AnimationContentWidthRequest), typeof(double), typeof(RadBusyIndicator), -1d, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Update());
		public static readonly BindableProperty AnimationContentHeightRequestProperty =
			BindableProperty.Create(nameof(AnimationContentHeightRequest), typeof(double), typeof(RadBusyIndicator), -1d, propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Update());

		readonly ActivityIndicator _animation = new ActivityIndicator();
		View _content;

		public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
		public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
		public Color AnimationContentColor { get => (Color)GetValue(AnimationContentColorProperty); set => SetValue(AnimationContentColorProperty, value); }
		public double AnimationContentWidthRequest { get => (double)GetValue(AnimationContentWidthRequestProperty); set => SetValue(AnimationContentWidthRequestProperty, value); }
		public double AnimationContentHeightRequest { get => (double)GetValue(AnimationContentHeightRequestProperty); set => SetValue(AnimationContentHeightRequestProperty, value); }

		public RadBusyIndicator()
		{
			Update();
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Content set from outside is kept, and shown again when the indicator is not busy.
			if (propertyName == ContentProperty.PropertyName && Content != _animation)
			{
				_content = Content;
				Update();
			}
		}

		void Update()
		{
			_animation.Color = AnimationContentColor;
			_animation.WidthRequest = AnimationContentWidthRequest;
			_animation.HeightRequest = AnimationContentHeightRequest;
			_animation.IsRunning = IsBusy;
			var shown = IsBusy || _content == null ? _animation : _content;
			if (Content != shown)
				Content = shown;
		}
	}
}
