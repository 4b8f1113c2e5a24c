/*
 * Renders a note's status as one formatted line: an optional icon, a date and an optional spacer
 * plus user name, colored by whether the note is complete, overdue or awaiting follow-up. It
 * subscribes to the bound Note's PropertyChanged event and redraws when completion or follow-up
 * fields change. Its spans are built once, and each redraw inserts them into or removes them from
 * FormattedText, so only the date span is always present. Changing IncludeIcon or IncludeByName
 * reruns the context update, while SpacerText only rewrites its span.
 */
using System;
using System.ComponentModel;
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.Couchbase.Data;
using Xamarin.Forms;

namespace Elravan.Mobile.View.Private.Controls
{
    public class NoteDateLabel : Label
    {
        /// <summary>
        /// DisplayNote adds and removes these spans in pairs, _icon with _iconSpacer and _bySpacer
        /// with _byName, giving the order icon, spacer, date, spacer, name.
        /// </summary>
        private readonly Span _icon;
        private readonly Span _iconSpacer;
        private readonly Span _label;
        private readonly Span _bySpacer;
        private readonly Span _byName;
        private Note _note;
        private DateTimeOffset? _date;

        public NoteDateLabel()
		{
            IsVisible = false;

            _icon = new Span() { FontFamily = "FontAwesome Solid" };
            _iconSpacer = new Span() { Text = " " };
            _label = new Span();
            // SpacerText defaults to Environment.NewLine, so the name lands on its own line unless
            // that value is changed.
            _bySpacer = new Span() { Text = SpacerText };
            _byName = new Span();
            FormattedText = new FormattedString();
            // Only the date span starts in the text; DisplayNote adds the icon and name spans.
            FormattedText.Spans.Add(_label);
        }

        protected string Icon { 
            get => _icon.Text;
            set => _icon.Text = value;
        }
        /// <summary>
        /// Defaults to true. The change handler calls OnBindingContextChanged, which resubscribes
        /// to the bound note and redraws; it does nothing when the context is not a Note.
        /// </summary>
        public static BindableProperty IncludeIconProperty = BindableProperty.Create(nameof(IncludeIcon), typeof(bool), typeof(NoteDateLabel), true, BindingMode.OneWay, propertyChanged: IncludeIconChanged);
        public bool IncludeIcon
        {
            get => (bool)GetValue(IncludeIconProperty);
            set => SetValue(IncludeIconProperty, value);
        }
        private static void IncludeIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NoteDateLabel label)
                label.OnBindingContextChanged();
        }

        protected string ByName
        {
            get => _byName.Text;
            set => _byName.Text = value;
        }

        /// <summary>
        /// Defaults to true and redraws through the same path as IncludeIcon.
        /// </summary>
        public static BindableProperty IncludeByNameProperty = BindableProperty.Create(nameof(IncludeByName), typeof(bool), typeof(NoteDateLabel), true, BindingMode.OneWay, propertyChanged: IncludeByNameChanged);
        public bool IncludeByName
        {
            get => (bool)GetValue(IncludeByNameProperty);
            set => SetValue(IncludeByNameProperty, value);
        }
        private static void IncludeByNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NoteDateLabel label)
                label.OnBindingContextChanged();
        }

        /// <summary>
        /// A change only rewrites the spacer span's text, and no redraw is needed because the span
        /// already sits in FormattedText when shown.
        /// </summary>
        public static BindableProperty SpacerTextProperty = BindableProperty.Create(nameof(SpacerText), typeof(string), typeof(NoteDateLabel), Environment.NewLine, BindingMode.OneWay, propertyChanged: SpacerTextPropertyChanged);
        public string SpacerText { 
            get => (string)GetValue(SpacerTextProperty); 
            set => SetValue(SpacerTextProperty, value);
        }
        private static void SpacerTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NoteDateLabel label)
                label._bySpacer.Text = (string)newValue;
        }

        /// <summary>
        /// Setting a value writes it into the date span through ToFriendlyString; null clears that
        /// span to an empty string.
        /// </summary>
        protected DateTimeOffset? Date
        {
            get => _date;
            set
            {
                _date = value;

                if (!_date.HasValue)
                    _label.Text = string.Empty;
                else
                    _label.Text = _date.Value.ToFriendlyString();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateContext(BindingContext);
        }
        /// <summary>
        /// Detaching before attaching means rebinding the same note never adds a second handler. A
        /// context that is not a Note leaves _note and the display unchanged.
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

                //add our event handler
                note.PropertyChanged += Note_PropertyChanged;

                DisplayNote();
            }
        }

        /// <summary>
        /// Only completion and follow-up properties trigger a redraw.
        /// </summary>
        private void Note_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Note.CompleteDate):
                case nameof(Note.CompleteUsername):
                case nameof(Note.FollowUpDate):
                case nameof(Note.FollowUpUsername):
                    DisplayNote();
                    break;
            }
        }

        private void DisplayNote()
        {
            if (_note == null)
                IsVisible = false;
            else
            {
                // Order matters: complete wins over overdue, and overdue wins over plain
                // follow-up. If none match, the label is hidden and its name and date cleared.
                if (_note.IsComplete())
                {
                    IsVisible = true;
                    TextColor = (Color)Application.Current.Resources["Green"];
                    Icon = "\uF00C";
                    ByName = _note.CompleteUsername;
                    Date = _note.CompleteDate;
                }
                else if (_note.IsOverdue())
                {
                    IsVisible = true;
                    TextColor = (Color)Application.Current.Resources["DarkRed"];
                    Icon = "\uF06A";
                    ByName = _note.FollowUpUsername;
                    Date = _note.FollowUpDate;
                }
                else if (_note.NeedsFollowup())
                {
                    IsVisible = true;
                    TextColor = (Color)Application.Current.Resources["Yellow"];
                    Icon = "\uF071";
                    ByName = _note.FollowUpUsername;
                    Date = _note.FollowUpDate;
                }
                else
                {
                    // Clearing the name and date empties their spans, and the null name also keeps
                    // the name span out below.
                    IsVisible = false;
                    ByName = null;
                    Date = null;
                }


                // The name shows only when IncludeByName is true and the chosen user name has
                // non-whitespace text. For example, a complete note with a null CompleteUsername
                // shows only its icon and date.
                var showName = IncludeByName;
                if (showName && string.IsNullOrWhiteSpace(ByName))
                    showName = false;

                if (IncludeIcon)
                {
                    // The Contains check keeps repeated redraws from inserting duplicates.
                    // Inserting _iconSpacer at index 0 and then _icon at index 0 leaves icon,
                    // spacer, date.
                    if (!FormattedText.Spans.Contains(_icon))
                    {
                        FormattedText.Spans.Insert(0, _iconSpacer);
                        FormattedText.Spans.Insert(0, _icon);
                    }
                }
                else if (FormattedText.Spans.Contains(_icon))
                {
                    FormattedText.Spans.Remove(_icon);
                    FormattedText.Spans.Remove(_iconSpacer);
                }

                if (showName)
                {
                    if (!FormattedText.Spans.Contains(_byName))
                    {
                        // Appending after the date gives date, spacer, name, whatever the state of
                        // the icon spans.
                        FormattedText.Spans.Add(_bySpacer);
                        FormattedText.Spans.Add(_byName);
                    }
                }
                else if (FormattedText.Spans.Contains(_byName))
                {
                    FormattedText.Spans.Remove(_byName);
                    FormattedText.Spans.Remove(_bySpacer);
                }
            }
        }
    }
}
