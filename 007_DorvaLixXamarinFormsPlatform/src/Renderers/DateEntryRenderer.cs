/*
 * Shows a native Android date picker for a DateEntry when its calendar button is tapped. The
 * dialog opens on the selected date, or on today if none is set. The chosen date is written back
 * to the element's SelectedDate. The tap handler is subscribed when a new element arrives and
 * removed on disposal.
 */
using System;
using Android.App;
using Android.Content;
using DorvaLix.Xamarin.Forms.UI;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace DorvaLix.Xamarin.Forms.Platform.Renderers
{
    [Preserve(AllMembers = true)]
    public class DateEntryRenderer : ViewRenderer<DateEntry, Android.Views.View>
    {
        #region Constructors

        public DateEntryRenderer(Context context)
            : base(context)
        {

        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                // Removes the handler added in OnElementChanged so the element's event no longer
                // references this renderer.
                Element.CalendarButtonTapped -= CalendarButtonTapped;
            }
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DateEntry> e)
        {
            if (e.NewElement != null)
            {
                Element.CalendarButtonTapped += CalendarButtonTapped;
            }
            base.OnElementChanged(e);
        }

        private void CalendarButtonTapped(object sender, EventArgs e)
        {
            DateTimeOffset currentDate = Element.SelectedDate.GetValueOrDefault(DateTimeOffset.Now);
            // DatePickerDialog takes a zero-based month, so March (3) is passed as 2.
            DatePickerDialog dlg = new DatePickerDialog(
                Context,
                OnDateSet,
                currentDate.Year,
                currentDate.Month - 1,
                currentDate.Day);

            dlg.Show();
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            Element.SelectedDate = (DateTimeOffset)e.Date;
        }
    }
}
