using System;
using DorvaLix.Core;

namespace DorvaLix.Core
{
    /// <summary>
    /// This class represents a holiday record with the holiday and actual holiday data
    /// data when the holiday is being observed on a non-holiday date
    /// </summary>
    public class CalendarHoliday
    {
        public CalendarHoliday(CalendarHolidays holiday, DateTimeOffset holidayActual)
        {
            Holiday = holiday;
            DateActual = holidayActual;
            // A Saturday date is observed on the Friday before and a Sunday date on the Monday
            // after; any other day is observed on the day itself.
            if (holidayActual.DayOfWeek == DayOfWeek.Saturday)
            {
                DateObserved = holidayActual.AddDays(-1);
            }
            else if (holidayActual.DayOfWeek == DayOfWeek.Sunday)
            {
                DateObserved = holidayActual.AddDays(1);
            }
            else
            {
                DateObserved = holidayActual;
            }
        }

        public CalendarHolidays Holiday { get; }

        /// <summary>
        /// The name comes from the enum's description attribute each time the property is read.
        /// </summary>
        public string HolidayName => Holiday.GetDescription();

        public DateTimeOffset DateActual { get; }

        public DateTimeOffset DateObserved { get; }
    }
}
