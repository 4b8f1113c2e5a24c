/*
 * Notification settings stored as plain integers whose values carry the amount: advance notice in
 * days, interval in hours, and reminder count as a number of times. Each member has a Description
 * for display.
 */
using System.ComponentModel;

namespace Elravan.API.Data.User
{
    public enum NotificationAdvanceNotice : int
    {
        [Description("Never Remind Me")]            Never   = 0,
        [Description("Remind Me 1 Day In Advance")] One     = 1,
        [Description("Remind Me 2 Days In Advance")]Two     = 2,
        [Description("Remind Me 3 Days In Advance")]Three   = 3,
        [Description("Remind Me 4 Days In Advance")]Four    = 4,
        [Description("Remind Me 5 Days In Advance")]Five    = 5,
        [Description("Remind Me 6 Days In Advance")]Six     = 6,
        [Description("Remind Me 7 Days In Advance")]Seven   = 7,
        /// <summary>
        /// The values jump from 7 to 10, so 8 and 9 are not members.
        /// </summary>
        [Description("Remind Me 10 Days In Advance")]Ten    = 10
    }

    public enum NotificationIntervals : int
    {
        [Description("Never Notify Me")]        Never       = 0,
        /// <summary>
        /// Immediate is -1, which keeps it distinct from Never (0) and from every positive hour
        /// count.
        /// </summary>
        [Description("Remind Me Immediately")]  Immediate   = -1,
        [Description("Remind Me Daily")]        Daily       = 24,
        /// <summary>
        /// Weekly is 168 = 7 × 24 hours, Daily is 24 and Hourly is 1.
        /// </summary>
        [Description("Remind Me Weekly")]       Weekly      = 168,
        [Description("Remind Me Hourly")]       Hourly      = 1
    }

    public enum NotificationReminderCounts : int
    {
        [Description("Never Remind Me")]    Never   = 0,
        [Description("Remind Me Once")]     Once    = 1,
        [Description("Remind Me Twice")]    Twice   = 2,
        [Description("Remind Me 3 Times")]  Three   = 3,
        [Description("Remind Me 4 Times")]  Four    = 4,
        [Description("Remind Me 5 Times")]  Five    = 5
    }
}
