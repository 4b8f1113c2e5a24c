/*
 * Counts notes into the five DaysOld buckets, building all five rows first so every note has a row
 * to fall into and so the list keeps a fixed order from Current to Other.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using System.Collections.Generic;
using System.Linq;

namespace Elravan.API.Search.Result
{
    public class NoteSummaryList : List<NoteSummary> 
    {
        public NoteSummaryList(IEnumerable<INote> notes)
        {
            Add(new NoteSummary() { DaysOld = DaysOld.Current });
            Add(new NoteSummary() { DaysOld = DaysOld.Thirty });
            Add(new NoteSummary() { DaysOld = DaysOld.Sixty });
            Add(new NoteSummary() { DaysOld = DaysOld.Ninety });
            // Other is the only row that starts with IsExploded set.
            Add(new NoteSummary() { DaysOld = DaysOld.Other, IsExploded = true });

            foreach (var n in notes)
                AddNote(n);
        }

        public NoteSummary this[DaysOld value]
        {
            get
            {
                // First throws InvalidOperationException for a DaysOld value that has no row; the
                // five added in the constructor cover every value INoteExtensions.DaysOld returns.
                return this.First(v => v.DaysOld == value);
            }
        }

        public void AddNote(INote note)
        {
            // Adding a note only raises the count of its bucket; the note itself is not stored.
            this[note.DaysOld()].Count += 1;
        }
    }
}
