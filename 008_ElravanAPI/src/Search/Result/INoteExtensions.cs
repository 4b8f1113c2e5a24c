/*
 * Places a note into an age bucket by how long its follow-up falls after the note itself, with
 * notes needing no follow-up reported as Current.
 */
using Elravan.API.Data;

namespace Elravan.API.Search.Result
{
    public static class INoteExtensions
    {
        public static DaysOld DaysOld(this Data.INote note)
        {
            if (!note.NeedsFollowup())
                return Search.DaysOld.Current;

            // Measures from NoteDate to FollowUpDate, not to today; a missing follow-up date gives
            // 0 days and so Thirty. Example: a follow-up 45 days after the note gives 45, which is
            // over 30 and at most 60, so Sixty.
            var days = (note.FollowUpDate ?? note.NoteDate).Subtract(note.NoteDate).Days;
            if (days <= 30)
                return Search.DaysOld.Thirty;
            if (days <= 60)
                return Search.DaysOld.Sixty;
            if (days <= 90)
                return Search.DaysOld.Ninety;
            return Search.DaysOld.Other;
        }
    }
}
