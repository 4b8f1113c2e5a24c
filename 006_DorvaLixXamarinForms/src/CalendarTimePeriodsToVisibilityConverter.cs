using DorvaLix.Core;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms
{
    public class CalendarTimePeriodsToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            CalendarTimePeriods matchPeriods = CalendarTimePeriods.NotSet;
            CalendarTimePeriods cp;
            // A missing, non-string or unparsable parameter leaves the match at NotSet, so only a
            // NotSet value shows the element.
            if ((parameter is string s) && Enum.TryParse(s, out cp))
            {
                matchPeriods = cp;
            }

            // Any value that is not a CalendarTimePeriods, including null, yields true, so the
            // element stays visible.
            var result = !(value is CalendarTimePeriods) || (((CalendarTimePeriods)value) == matchPeriods);
            return result;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
