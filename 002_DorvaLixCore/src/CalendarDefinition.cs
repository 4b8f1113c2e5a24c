using System.ComponentModel;

namespace DorvaLix.Core
{
    /// <summary>
    /// Time Periods typically used in reporting and other date-sensitive information 
    /// </summary>
    public enum CalendarTimePeriods : byte
    {
        /// <summary>
        /// Not Set
        /// </summary>
        [Description( "" )]
        NotSet = 42, // *

        /// <summary>
        /// Today
        /// </summary>
        Today = 84, // T

        /// <summary>
        /// Yesterday
        /// </summary>
        Yesterday = 68, // D

        /// <summary>
        /// Month-to-Date
        /// </summary>
        [Description("Month-to-Date")]
        ThisMonthToDate = 79, // O   

        /// <summary>
        /// Last Month
        /// </summary>
        [Description("Last Month")]
        LastMonth = 77, // M

        /// <summary>
        /// Week-to-Date
        /// </summary>
        [Description("Week-to-Date")]
        ThisWeekToDate = 75, // K

        /// <summary>
        /// Last Week
        /// </summary>
        [Description( "Last Week" )]
        LastWeek = 87, // W

        /// <summary>
        /// Quarter-to-Date
        /// </summary>
        [Description("Quarter-to-Date")]
        ThisQuarterToDate = 81, // Q

        /// <summary>
        /// Current Quarter
        /// </summary>
        [Description("Current Quarter")]
        ThisQuarter = 65, // A

        /// <summary>
        /// Last Quarter
        /// </summary>
        [Description("Last Quarter")]
        LastQuarter = 85, // U

        /// <summary>
        /// Year-to-Date
        /// </summary>
        [Description("Year-to-Date")]
        YearToDate = 82, // R

        /// <summary>
        /// Year
        /// </summary>
        Year = 89, // Y

        /// <summary>
        /// Custom
        /// </summary>
        [Description("Custom")]
        Custom = 83, // S
    }

    /// <summary>
    /// Containts enum members that define specific holidays recognized by the US Federal government and other entities.
    /// </summary>
    public enum CalendarHolidays
    {
        /// <summary>
        /// New Year's Day
        /// </summary>
        [Description( "New Year's Day" )]
        NewYearsDay
        ,
        /// <summary>
        /// Martin Luther King Day
        /// </summary>
        [Description("Martin Luther King Day")]
        MartinLutherKingDay
        ,
        /// <summary>
        /// Presidents' Day
        /// </summary>
        [Description("Presidents' Day")]
        PresidentsDay
        ,
        /// <summary>
        /// Memorial Day
        /// </summary>
        [Description("Memorial Day")]
        MemorialDay
        ,
        /// <summary>
        /// Independence Day
        /// </summary>
        [Description("Independence Day")]
        IndependenceDay
        ,
        /// <summary>
        /// Labor Day
        /// </summary>
        [Description("Labor Day")]
        LaborDay
        ,
        /// <summary>
        /// Columbus Day
        /// </summary>
        [Description("Columbus Day")]
        ColumbusDay
        ,
        /// <summary>
        /// Veteran's Day
        /// </summary>
        [Description("Veteran's Day")]
        VeteransDay
        ,
        /// <summary>
        /// Thanksgiving Day
        /// </summary>
        [Description("Thanksgiving Day")]
        ThanksgivingDay
        ,
        /// <summary>
        /// Christmas Day
        /// </summary>
        [Description("Christmas Day")]
        ChristmasDay
    }
}
