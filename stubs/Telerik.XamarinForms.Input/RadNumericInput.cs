// Stand-in for Telerik UI for Xamarin's RadNumericInput (Telerik.XamarinForms.Input): a numeric
// entry whose Value follows the typed number (text that is no number leaves Value as it was).
using System.Globalization;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
	public class RadNumericInput : ContentView
	{
		public static readonly BindableProperty ValueProperty =
			BindableProperty.Create(nameof(Value), typeof(double?), typeof(RadNumericInput), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadNumericInput)b).Show());

		readonly Entry _entry = new Entry { Keyboard = Keyboard.Numeric };

		public RadNumericInput()
		{
			_entry.TextChanged += (s, e) =>
			{
				if (double.TryParse(e.NewTextValue, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
					Value = value;
			};
			Content = _entry;
		}

		public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

		void Show()
		{
			var text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
			if (_entry.Text != text)
				_entry.Text = text;
		}
	}
}
