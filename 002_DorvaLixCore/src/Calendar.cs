using System;
using System.Collections.Generic;

namespace DorvaLix.Core
{
    /// <summary>
    /// Represents the start and end date of a calendar range
    /// Inclusive, so both the start and end date have the time at Midnight
    /// so the range effectively runs from Midnight on the StartDate to
    /// 11:59:59 Milliseconds on the end date.
    /// </summary>
    public class CalendarDateRange
    {
        /// <summary>
        /// Start and end are stored as passed; nothing checks that start comes before end, or that
        /// either is set to midnight.
        /// </summary>
        public CalendarDateRange(DateTimeOffset start, DateTimeOffset end)
        {
            StartDate = start;
            EndDate = end;
        }

        /// <summary>
        /// The start date for the calendar range at midnight
        /// </summary>
        public DateTimeOffset StartDate { get; }

        /// <summary>
        /// the end date for the calendar range - effectively at 11:59:59.999
        /// </summary>
        public DateTimeOffset EndDate { get; }

        /// <summary>
        /// Total number of hours in the date range
        /// </summary>
        public int TotalHours
        {
            // Hours truncate and then add 1, so a range from 00:00 to 23:59:59.999 on the same day
            // gives (int)23.99 + 1 = 24.
            get
            {
                var span = EndDate.Subtract(StartDate);

                return (int)span.TotalHours + 1;
            }
        }

        /// <summary>
        /// returns the number of days in the date range
        /// </summary>
        public int NumberOfDays
        {
            // The same truncate plus one: Jan 1 00:00 to Jan 31 23:59:59.999 gives 30 + 1 = 31
            // days.
            get
            {
                var span = EndDate.Subtract(StartDate);

                return  (int)span.TotalDays + 1;
            }
        }

        /// <summary>
        /// Returns the number of weekdays (by default only Monday - Friday count)
        /// </summary>
        public int NumberOfWeekdays(bool weekDaysIncludeSaturday = false)
        {
            // The loop walks back a day at a time from EndDate while it is after StartDate, so the
            // start day itself is only counted when its time is earlier than EndDate's time of
            // day.
            int days = 0;

            DateTimeOffset date = EndDate;
            while (date > StartDate)
            {
                DayOfWeek dow = date.DayOfWeek;
                if (dow != DayOfWeek.Sunday)
                {
                    if (dow == DayOfWeek.Saturday)
                    {
                        if (weekDaysIncludeSaturday)
                        {
                            days++;
                        }
                    }
                    else
                    {
                        days++;
                    }
                }
                date = date.AddDays(-1);
            }
            return days;
        }

        public override string ToString()
        {
            return $"Start: {StartDate:MM/dd/yyyy}, End: {EndDate:MM/dd/yyyy}: " +
                   $"Hours: {TotalHours}; Total Days: {NumberOfDays}; Weekdays: {NumberOfWeekdays()}";
        }
    }


    /// <summary>
    /// Calendar helpers for retrieving date ranges and doing date range calcualtions
    /// </summary>
    public static class Calendar
    {
        /// <summary>
        /// Returns a range of dates based on a time period (year, quarter, month, week) and
        /// optionally for to date calculations. 
        /// 
        /// Example:
        ///    var range = Calendar.GetDateRange(DateTimeOffset.Now, CalendarTimePeriods.ThisWeekToDate);
        ///    Console.WriteLine(range.ToString());
        /// </summary>
        /// <param name="seedDate">starting point to calculate the dates from. Use DateTimeOffset.Now for the current time</param>
        /// <param name="timePeriod">The time period to return date ranges for</param>
        /// <param name="weekStartsOn">The start of week to use for week based date calculations</param>
        /// <returns>Calendar date range record</returns>
        public static CalendarDateRange GetDateRange(DateTimeOffset seedDate, CalendarTimePeriods timePeriod, DayOfWeek weekStartsOn = DayOfWeek.Monday)
        {
            DateTimeOffset start;
            DateTimeOffset end = DateTimeOffset.MaxValue;
            // end starts at MaxValue so the compiler sees it assigned; every case that does not
            // throw sets both start and end.
            switch (timePeriod)
            {
                case CalendarTimePeriods.Year:
                    start = new DateTimeOffset(seedDate.Year, 1, 1, 0, 0, 0, seedDate.Offset);
                    end = new DateTimeOffset(seedDate.Year, 12, 31, 23, 59, 59, 999, seedDate.Offset);
                    break;
                case CalendarTimePeriods.YearToDate:
                    start = new DateTimeOffset(seedDate.Year, 1, 1, 0, 0, 0, seedDate.Offset);
                    end = seedDate;
                    break;
                case CalendarTimePeriods.ThisQuarter:
                case CalendarTimePeriods.ThisQuarterToDate:
                    // The month is snapped to its quarter's first month, for example May goes to
                    // 4, so the quarter runs from April 1 to the last day of June.
                    int month = seedDate.Month;
                    switch (month)
                    {
                        case 1:
                        case 2:
                        case 3:
                            month = 1;
                            break;
                        case 4:
                        case 5:
                        case 6:
                            month = 4;
                            break;
                        case 7:
                        case 8:
                        case 9:
                            month = 7;
                            break;
                        case 10:
                        case 11:
                        case 12:
                            month = 10;
                            break;
                    }
                    start = new DateTimeOffset(seedDate.Year, month, 1, 0, 0, 0, seedDate.Offset);
                    // month + 2 never passes 12, because the snapped month is at most 10, so
                    // DaysInMonth always gets a valid month.
                    end = new DateTimeOffset(seedDate.Year, month + 2, DateTime.DaysInMonth(seedDate.Year, month + 2), 23, 59, 59, 999, seedDate.Offset);
                    if (timePeriod == CalendarTimePeriods.ThisQuarterToDate && end > seedDate)
                    {
                        end = seedDate;
                    }
                    break;
                case CalendarTimePeriods.LastQuarter:
                    // Quarter number: (month - 1) / 3 + 1, for example August gives 7 / 3 + 1 = 3.
                    int quarter = (seedDate.Month - 1)/3 + 1;
                    switch (quarter)
                    {
                        case 1:
                            // One millisecond before the current quarter starts is the end of the
                            // previous quarter; in Q1 that falls on Dec 31 of the year before.
                            end = new DateTimeOffset(seedDate.Year, 1, 1, 0, 0, 0, seedDate.Offset).AddMilliseconds(-1);
                            break;
                        case 2:
                            end = new DateTimeOffset(seedDate.Year, 4, 1, 0, 0, 0, seedDate.Offset).AddMilliseconds(-1);
                            break;
                        case 3:
                            end = new DateTimeOffset(seedDate.Year, 7, 1, 0, 0, 0, seedDate.Offset).AddMilliseconds(-1);
                            break;
                        case 4:
                            end = new DateTimeOffset(seedDate.Year, 10, 1, 0, 0, 0, seedDate.Offset).AddMilliseconds(-1);
                            break;
                    }
                    // end.Month - 2 lands on the first month of the previous quarter, for example
                    // Dec 31 gives October 1.
                    start = new DateTimeOffset(end.Year, end.Month - 2, 1, 0, 0, 0, seedDate.Offset);
                    break;
                case CalendarTimePeriods.Today:
                    start = new DateTimeOffset(seedDate.Year, seedDate.Month, seedDate.Day, 0, 0, 0, seedDate.Offset);
                    end = start.AddDays(1).AddMilliseconds(-1);
                    break;
                case CalendarTimePeriods.Yesterday:
                    start = new DateTimeOffset(seedDate.Year, seedDate.Month, seedDate.Day, 0, 0, 0, seedDate.Offset).AddDays(-1);
                    end = start.AddDays(1).AddMilliseconds(-1);
                    break;
                case CalendarTimePeriods.ThisMonthToDate:
                    start = new DateTimeOffset(seedDate.Year, seedDate.Month, 1, 0, 0, 0, seedDate.Offset);
                    end = seedDate;
                    break;
                case CalendarTimePeriods.ThisWeekToDate:
                case CalendarTimePeriods.LastWeek:
                    end = seedDate;
                    start = new DateTimeOffset(seedDate.Year, seedDate.Month, seedDate.Day, 0, 0, 0, seedDate.Offset);
                    // Stepping back until the week start puts start on that day, at midnight.
                    while (start.DayOfWeek != weekStartsOn)
                    {
                        start = start.AddDays(-1);
                    }

                    if (timePeriod == CalendarTimePeriods.LastWeek)
                    {
                        // For LastWeek the range ends one millisecond before start and begins seven
                        // days before start, so it spans seven calendar days.
                        end = start.AddMilliseconds(-1);
                        start = start.AddDays(-7);
                    }
                    break;
                case CalendarTimePeriods.LastMonth:
                    // Stepping back a month first chooses the year and month; the range then
                    // covers that whole month, from the 1st to one millisecond before the next
                    // month begins.
                    end = seedDate.AddMonths(-1);
                    start = new DateTimeOffset(end.Year, end.Month, 1, 0, 0, 0,
                        seedDate.Offset);
                    end = start.AddMonths(1).AddMilliseconds(-1);
                    break;
                default:
                    // GetDescription is used only to build the message for a period with no case
                    // here.
                    throw new NotSupportedException("The time period of " + timePeriod.GetDescription() +
                                                    " is not supported");
            }

            return new CalendarDateRange(start, end);
        }


        /// <summary>
        /// Returns a list of holidays that can be compared with a calendar date range to determine how many
        /// holidays are in a date/time range 
        /// </summary>
        /// <param name="year">Calendar year to return the holidays for</param>
        /// <returns>List of dates in a CalendarHoliday list object.</returns>
        public static List<CalendarHoliday> GetHolidays(int year)
        {
            // The list is in calendar order. Each entry works out its own observed date, moving
            // Saturday to Friday and Sunday to Monday.
            var holidays = new List<CalendarHoliday>()
            {
                new CalendarHoliday(CalendarHolidays.NewYearsDay, new DateTime(year, 1, 1)),
                new CalendarHoliday(CalendarHolidays.MartinLutherKingDay, GetNthDayInMonth(year, 1, DayOfWeek.Monday, 3)),
                new CalendarHoliday(CalendarHolidays.PresidentsDay, GetNthDayInMonth(year, 2, DayOfWeek.Monday, 3)),
                new CalendarHoliday(CalendarHolidays.MemorialDay, GetNthDayInMonth(year, 5, DayOfWeek.Monday, 5)),
                new CalendarHoliday(CalendarHolidays.IndependenceDay, new DateTime(year, 7, 4)),
                new CalendarHoliday(CalendarHolidays.LaborDay, GetNthDayInMonth(year, 9, DayOfWeek.Monday, 1)),
                new CalendarHoliday(CalendarHolidays.ColumbusDay, GetNthDayInMonth(year, 10, DayOfWeek.Monday, 2)),
                new CalendarHoliday(CalendarHolidays.VeteransDay, new DateTime(year, 11, 11)),
                new CalendarHoliday(CalendarHolidays.ThanksgivingDay, GetNthDayInMonth(year, 11, DayOfWeek.Thursday, 4)),
                new CalendarHoliday(CalendarHolidays.ChristmasDay, new DateTime(year, 12, 25)),
            };
            return holidays;
        }


        /// <summary>
        /// Returns a specific day on a calendar by nth 'instance'
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <param name="weekNumber"></param>
        /// <returns></returns>
        public static DateTimeOffset GetNthDayInMonth(int year, int month, DayOfWeek day, int weekNumber)
        {
            DateTime first = new DateTime(year, month, 1);

            // This finds the number of days from the 1st to the first given weekday, from 0 to 6;
            // for example in a month whose 1st is a Monday, asking for Monday gives 0.
            var daysToAdd = 6 - (int)first.AddDays(-1 * ((int)day + 1)).DayOfWeek;
            var dt = first.AddDays(daysToAdd);

            dt = dt.AddDays((weekNumber - 1) * 7);
            // A week number past the month's end falls back one week, so a large number gives the
            // last matching weekday; only one week is taken off.
            if (dt >= first.AddMonths(1))
                dt = dt.AddDays(-7);

            return dt;
        }
    }
}
