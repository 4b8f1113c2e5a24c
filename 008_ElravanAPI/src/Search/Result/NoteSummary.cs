/*
 * One row of a note-age summary: the bucket, its enum description for display, a note count and a
 * display flag.
 */
using DorvaLix.Core;

namespace Elravan.API.Search.Result
{
    public class NoteSummary 
    {
        public DaysOld DaysOld { get; set; }

        public string DaysOldDescription
        {
            get { return EnumHelper.GetDescription(DaysOld); }
        }

        public int Count { get; set; }

        public bool IsExploded { get; set; }
    }
}
