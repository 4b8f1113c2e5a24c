/*
 * Backs a PDF results page whose title comes from a table-of-contents entry or a given string;
 * activating it records activity and logs an eBook cover view, but only when an entry was
 * supplied.
 */
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.Data.Tracking;
using Elravan.Couchbase;

namespace Elravan.Mobile.ViewModel.Private
{
    public class EBookResultsPdfModel : GenericViewModelBase
    {
        public EBookResultsPdfModel(ITocEntry entry)
        {
            Entry = entry;
            Title = entry.DisplayName;
        }

        public EBookResultsPdfModel(string title)
        {
            Title = title;
        }

        private ITocEntry Entry { get; }

        public override async Task Activated(object sender = null)
        {
            // The string-title constructor leaves Entry null, so activation then does no database
            // work or logging.
            if (Entry != null)
            {
                await Database.Current.UpdateLastActivityDate();
                Database.Current.Log.LogSuccess(LogAreas.eBook, Entry.DisplayName, LogSubAreas.Cover,
                    null, null, typeof(ITocEntry), Entry.EntryType);
            }
        }
    }
}
