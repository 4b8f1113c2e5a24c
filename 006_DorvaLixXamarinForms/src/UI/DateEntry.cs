/*
 * A grid that stacks a numeric Entry and a calendar-glyph label in one cell for entering a date.
 * While the user types, slashes are inserted in MM/dd/yyyy positions. Completed parses the text
 * into SelectedDate, and setting SelectedDate writes it back as MM/dd/yyyy text. Tapping the glyph
 * only raises CalendarButtonTapped on the main thread; DialogTitle is stored but nothing here
 * reads it.
 */
using DorvaLix.Xamarin.Forms.Behaviors;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
    public class DateEntry : Grid
    {
        /// <summary>
        /// Every change of the value, from code, binding or Completed, reformats the entry text and
        /// raises SelectedDateChanged.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create("SelectedDate", typeof(DateTimeOffset?), typeof(DateEntry), null, BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => ((DateEntry)bindable).DoSelectedDateChanged());
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(DateEntry), null, BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => ((DateEntry)bindable).DateInput.Placeholder = (string)newValue);
        public static readonly BindableProperty DialogTitleProperty = BindableProperty.Create("DialogTitle", typeof(string), typeof(DateEntry), null, BindingMode.OneWay);

        /// <summary>
        /// Guards against re-entry: setting DateInput.Text inside TextChanged raises TextChanged
        /// again.
        /// </summary>
        private bool _inTextChanged = false;

        public DateEntry()
        {
            RowSpacing = 0;
            ColumnSpacing = 0;
            VerticalOptions = new LayoutOptions(LayoutAlignment.Start, false);
            // The numeric keyboard does not offer slashes, so DateInput_TextChanged inserts them.
            DateInput = new Entry() { Keyboard = Keyboard.Numeric };
            DateButton = new Label
            {
                Text = "\uF073",
                FontFamily = PlatformSpecific.FontAwesomeSolidFontName,
                StyleClass = new string[] { "DateButton" },
                HorizontalOptions = new LayoutOptions(LayoutAlignment.End, false),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, false),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            var tb = new TapBehavior();
            tb.Tapped += Tap_Tapped;
            DateButton.Behaviors.Add(tb);

            Children.Add(DateInput, 0, 0);
            // Both views share cell 0,0; the label is aligned to the end, so it overlays the right
            // edge of the entry.
            Children.Add(DateButton, 0, 0);

            DateInput.TextChanged += DateInput_TextChanged;
            DateInput.Completed += DateInput_Completed;
            DateButton.SizeChanged += DateButton_SizeChanged;
        }

        public DateTimeOffset? SelectedDate
        {
            get { return (DateTimeOffset?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            // Also written straight to the entry; a value set by binding skips this setter and
            // reaches the entry through the property-changed callback.
            set { SetValue(PlaceholderProperty, value); DateInput.Placeholder = value; }
        }

        public string DialogTitle
        {
            get { return (string)GetValue(DialogTitleProperty); }
            set { SetValue(DialogTitleProperty, value); }
        }

        protected Entry DateInput { get; private set; }
        protected Label DateButton { get; private set; }

        public event EventHandler SelectedDateChanged;
        public event EventHandler CalendarButtonTapped;


        /// <summary>
        /// Setting the width to the current height keeps the glyph area square each time its size
        /// changes.
        /// </summary>
        private void DateButton_SizeChanged(object sender, EventArgs e)
        {
            DateButton.WidthRequest = DateButton.Height;
        }

        private void DoSelectedDateChanged()
        {
            if (!SelectedDate.HasValue)
            {
                DateInput.Text = "";
            }
            else
            {
                // Writing Text here runs DateInput_TextChanged, which strips the slashes and puts
                // them back at the same positions, so the text is unchanged.
                DateInput.Text = SelectedDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }
            SelectedDateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void DateInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_inTextChanged)
                return;

            _inTextChanged = true;

            // All slashes are removed and then placed again by digit count: "12345" becomes
            // "12/34/5", "123" becomes "12/3", and two or fewer characters are left as typed.
            var nt = (e.NewTextValue ?? String.Empty).Replace("/", "");
            if (nt.Length > 4)
            {
                DateInput.Text = nt.Substring(0, 2) + "/" + nt.Substring(2, 2) + "/" + nt.Substring(4);
            }
            else if (nt.Length > 2)
            {
                DateInput.Text = nt.Substring(0, 2) + "/" + nt.Substring(2);
            }
            _inTextChanged = false;
        }

        private void DateInput_Completed(object sender, EventArgs e)
        {
            // Parsing uses the invariant culture, so the formatted MM/dd/yyyy text parses the
            // same on every culture; unparsable text clears the date.
            if (DateTime.TryParse(DateInput.Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            {
                // The DateTime becomes a DateTimeOffset through the implicit conversion, which
                // uses the local offset for an unspecified kind.
                SelectedDate = dt;
            }
            else
            {
                SelectedDate = null;
            }
            // If the setter above changed the value, the property callback has already raised
            // SelectedDateChanged, so this raises it a second time.
            SelectedDateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            // The event is always raised through the main thread's queue, even when the tap
            // arrives on it already.
            Device.BeginInvokeOnMainThread(() =>
            {
                CalendarButtonTapped?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
