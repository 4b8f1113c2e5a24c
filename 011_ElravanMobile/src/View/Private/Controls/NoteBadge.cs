/*
 * Shows a small round status badge for a Note bound as the BindingContext. It subscribes to the
 * note's PropertyChanged event, and whenever a completion or follow-up field changes, SetIcon
 * picks a color, a glyph and a date by status. The badge starts hidden and becomes visible only
 * when a bound Note matches one of the three statuses.
 */
using System;
using System.ComponentModel;
using Elravan.API.Data;
using Elravan.Couchbase.Data;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Elravan.Mobile.View.Private.Controls
{
    public class NoteBadge : RadBorder
    {
        /// <summary>
        /// The badge's single content label, created once; SetIcon swaps only its Text.
        /// </summary>
        private readonly Label _text;
        /// <summary>
        /// Holds the subscribed note so its handler can be detached when the context changes.
        /// </summary>
        private Note _note;

        public NoteBadge()
		{
            WidthRequest = 24;
            HeightRequest = 24;
            // A corner radius of half the 24-unit width and height turns the border into a circle.
            CornerRadius = 12;
            BorderThickness = 0;
            IsVisible = false;
            HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, false);
            VerticalOptions = new LayoutOptions(LayoutAlignment.Start, false);

            _text = new Label()
            {
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false),

                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "FontAwesome Solid",
                FontSize = 15,
                TextColor = (Color)Application.Current.Resources["RedInverse"],
            };
            Content = _text;
		}

        /// <summary>
        /// SetIcon sets this to the date behind the shown status; hiding the badge does not clear
        /// it.
        /// </summary>
        protected DateTimeOffset? Date { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateContext(BindingContext);
        }
        /// <summary>
        /// Detaching first means rebinding the same note never adds a second handler. If the new
        /// context is not a Note, _note and the current display stay as they were.
        /// </summary>
        private void UpdateContext(object context)
        {
            //if we already have a note
            if (_note != null)
                _note.PropertyChanged -= Note_PropertyChanged;

            //and the new context is a note
            if (context is Note note)
            {
                _note = note;
                // The icon is set before subscribing, so the badge reflects the note's current
                // state at once.
                SetIcon();

                //add our event handler
                note.PropertyChanged += Note_PropertyChanged;
            }
        }

        /// <summary>
        /// Only these four completion and follow-up properties affect the badge; any other property
        /// change is ignored.
        /// </summary>
        private void Note_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Note.CompleteDate):
                case nameof(Note.CompleteUsername):
                case nameof(Note.FollowUpDate):
                case nameof(Note.FollowUpUsername):
                    SetIcon();
                    break;
            }
        }

        /// <summary>
        /// The checks compare with true, so a null _note counts as no match. Complete is checked
        /// first, so a note that is both complete and overdue shows green.
        /// </summary>
        private void SetIcon()
        {
            // If no branch matches, the badge is hidden.
            if (_note?.IsComplete() == true)
            {
                IsVisible = true;
                BackgroundColor = (Color)Application.Current.Resources["Green"];
                _text.Text = "\uF00C";
                Date = _note.CompleteDate;
            }
            else if (_note?.IsOverdue() == true)
            {
                IsVisible = true;
                BackgroundColor = (Color)Application.Current.Resources["DarkRed"];
                _text.Text = "\uF12A";
                Date = _note.FollowUpDate;
            }
            else if (_note?.NeedsFollowup() == true)
            {
                IsVisible = true;
                BackgroundColor = (Color)Application.Current.Resources["Yellow"];
                _text.Text = "\uF129";
                Date = _note.FollowUpDate;
            }
            else
            {
                IsVisible = false;
            }
        }
    }
}
