using System;

namespace DorvaLix.Core
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Creates a friendly date display string using relative date/time
        /// 
        /// Much like what you might expect from social media apps.
        /// </summary>
        public static string ToFriendlyString(this DateTimeOffset dto)
        { 
            // dto.LocalDateTime converts to local time, so the clock time is compared against the local
            // DateTime.Now.
            return ToFriendlyString(dto.LocalDateTime);           
        }


        public static string ToFriendlyString(this DateTime date)
        {
            TimeSpan span = DateTime.Now.Subtract(date);

            // The absolute value puts future dates under 24 hours away into the hour and minute
            // branches too.
            var hours = (int)Math.Abs(span.TotalHours);
            if (hours < 24) // hours
            {
                if (hours < 1)
                {
                    // Under 10 minutes reads "Just Now"; between 10 and 59 minutes the count shows
                    // rounded with no decimals.
                    if (span.TotalMinutes < 10)
                        return "Just Now";

                    return string.Format("{0:0} Minutes Ago", span.TotalMinutes);
                }
                if (hours < 2)
                    return "1 Hour Ago";

                return string.Format("{0:#,##0} Hours Ago", hours);
            }
            if (hours >= 24 && hours < 48)
            {
                return "Yesterday";
            }
            // The day name is used from 2 up to 7 days ago; anything older shows as M/d/yy.
            if (span.TotalDays < 7)
            {
                return date.ToString("dddd");   // name of the day
            }
            return date.ToString("M/d/yy");
        }
    }
}
