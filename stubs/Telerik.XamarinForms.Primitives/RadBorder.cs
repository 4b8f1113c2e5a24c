// Stand-in for Telerik UI for Xamarin's RadBorder (Telerik.XamarinForms.Primitives, a paid
// product not served here): a Frame without padding or shadow, with a border thickness.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
	public class RadBorder : Frame
	{
		public static readonly BindableProperty BorderThicknessProperty =
			BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), new Thickness(0));

		public RadBorder()
		{
			Padding = 0;
			HasShadow = false;
			BackgroundColor = Color.Transparent;
		}

		public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
	}
}
