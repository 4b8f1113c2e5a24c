/*
 * Enums for contact and note lists: card or grid display stored as ASCII bytes, sort orders, age
 * buckets and note status filters.
 */
using System.ComponentModel;

using DorvaLix.Core;

namespace Elravan.API.Search
{
    public enum CardDisplayStyles : byte
    {
        Cards = (byte)'C',
        Grid = (byte)'G'
    }

    public enum ContactOrderings : int
    {
        [Description("Name")]       ByName      = 0,
        [Description("Newest First")]NewestFirst = 1
    }

    public enum DaysOld : int
    {
        /// <summary>
        /// Each value is the lower bound in days of its bucket: 0 covers 0 to 30 days, and 120
        /// covers anything over 120.
        /// </summary>
        [Description("0-30 days")]     Current     = 0,
        [Description("30-60 days")]    Thirty      = 30,
        [Description("60-90 days")]    Sixty       = 60,
        [Description("90-120 days")]   Ninety      = 90,
        [Description("> 120 days")]    Other       = 120
    }

    public enum NoteOrderings : int
    {
        [Description("Newest First")]NewestFirst      = 0,
        [Description("User")]        ByName           = 1
    }

    /// <summary>
    /// NotSet (0) stands for all statuses; each of the others pairs a Description with a
    /// single-character CodeName.
    /// </summary>
    public enum NoteStatuses : int
    {
        [Description("(all)")]          NotSet      = 0,
        [Description("Past-due"), CodeName("\uF071")]PastDue     = 1,
        [Description("Incomplete"), CodeName("\uF06A")]Open        = 2,
        [Description("Complete"), CodeName("\uF00C")]Complete    = 3
    }
}
