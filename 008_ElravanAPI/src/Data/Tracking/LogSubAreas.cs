/*
 * Log sub-area codes for tracking, each carrying a Description text. Every value is an explicit
 * integer, so stored codes keep their meaning when members are added or reordered.
 */
using System.ComponentModel;

using Elravan.API.EBook;
using Elravan.API.Data.User;
using Elravan.API.Models;
using DorvaLix.Core;

namespace Elravan.API.Data.Tracking
{
    public enum LogSubAreas : int
    {
        /// <summary>
        /// This is the zero member, so default(LogSubAreas) is NotSet.
        /// </summary>
        [Description("")]
        NotSet = 0,

        [Description("Background Sync")]
        BackgroundSync = 1,

        [Description("User Operation")]
        UserOperation = 2,

        [Description("Search or Contents")]
        Search_Find = 100,

        [Description("Result tapped")]
        Search_ItemTapped = 101,

        [Description("Note")]
        Notes_Note = 200,

        [Description("Contact")]
        Notes_Contact = 201,

        [Description("Quick Note")]
        Notes_QuickNote = 202,

        [Description("Signup")]
        Account_Signup = 301,
        /// <summary>
        /// Cover and Drawing take 102 and 103 inside the 100 block beside the Search members, so
        /// any new Search code must skip those two values.
        /// </summary>
        [Description("Cover")]
        Cover = 102,
        [Description("Drawing")]
        Drawing = 103,
    }
}
