/*
 * Keeps the note notification job's last run time in one Couchbase document with a fixed id, and
 * gathers the users and notes for each notification interval. GetUsers queries the ElravanCore
 * bucket for user documents set to an interval, then loads each user through the DatabaseCore.
 * GetNotesAsync turns the interval and LastRunTime into a date window and searches notes for one
 * user. Load and Save move LastRunTime between this instance and the stored document.
 */
using Couchbase.Query;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Search;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static DorvaLix.Couchbase.Extensions;

namespace Elravan.Couchbase.Tools
{
    public class NoteNotifier : CouchbaseDocument
    {
        private const string NotifierId = "Tools~NoteNotifier~03f55287-1498-4f59-95b1-7d1a6a760404";

        /// <summary>
        /// Every method that touches Core needs this constructor, because the parameterless one
        /// leaves Core unset.
        /// </summary>
        public NoteNotifier(DatabaseCore core) : base("Tools")
        {
            Core = core;
        }
        public NoteNotifier() : base("Tools") { }

        protected DatabaseCore Core { get; }
        public override string Id => NotifierId;

        public DateTimeOffset? LastRunTime { get; set; }

        public async Task<List<IUserBase>> GetUsers(NotificationIntervals interval)
        {
            var userList = new List<IUserBase>();
            // The interval is compared by its integer value.
            IQueryResult<dynamic> query = await DatabaseManager.Current.TheCluster.QueryAsync<dynamic>(
                $"SELECT RowId FROM ElravanCore WHERE meta().id LIKE 'User~%' AND NotificationInterval = {(int)interval}").ConfigureAwait(false);
            await foreach(var r in query.Rows)
            {
                // Users are fetched one at a time, in query row order, each by its RowId.
                Guid id = r.RowId;
                var user = await Core.GetUserAsync(id).ConfigureAwait(false);
                userList.Add(user);
            }
            return userList;
        }

        /// <summary>
        /// Get notes for a user based on the notification interval
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="interval">Interval</param>
        /// <returns>Notes</returns>
        public async Task<IEnumerable<INote>> GetNotesAsync(IUserBase user, NotificationIntervals interval)
        {
            // Compute start and end times based on interval passed in.
            DateTimeOffset start, end;
            switch (interval)
            {
                case NotificationIntervals.Hourly:
                    // Hourly runs from one hour before the last run (or before now, if there was
                    // no run) up to now; for example, a last run at 10:00 gives 09:00 to now.
                    start = (LastRunTime ?? DateTimeOffset.Now).AddHours(-1);
                    end = DateTime.Now;
                    break;
                case NotificationIntervals.Daily:
                    // Daily runs from the last run, or from the start of today converted to UTC,
                    // up to one second before the next midnight.
                    start = LastRunTime ?? DateTime.Today.ToUniversalTime();
                    end = DateTime.Today.ToUniversalTime().AddDays(1).AddSeconds(-1);
                    break;
                case NotificationIntervals.Weekly:
                    // Weekly ignores LastRunTime and always covers the seven days before now.
                    end = DateTime.Now;
                    start = end.AddDays(-7);
                    break;
                default:
                    throw new NotImplementedException($"{nameof(NotificationIntervals)}.{interval} is not implemented");
            }

            var options = new NoteSearchOptions()
            {
                OwnerFirmGuid = user.FirmGuid ?? Guid.NewGuid(),
                UserId = user.RowId,
                StartDate = start,
                EndDate = end,
            };
            {
                var userType = await Core.GetUserTypeAsync(user.UserTypeId);
                // Users at agent level or above are limited to their territories; one who is not a
                // full User, or who has an empty territory list, gets no notes.
                if(userType != null && userType.IsAgentOrHigher())
                {
                    if (!(user is User.User fullUser) || fullUser.TerritoryList.Count == 0)
                    {
                        return new List<INote>();
                    }
                    // The options' territory list is replaced, not appended to.
                    options.Territories.Clear();
                    options.Territories.AddRange(fullUser.TerritoryList);
                }
            }
            return await Core.FindNotesAsync(options).ConfigureAwait(false);
        }


        #region Database read/write

        public override void FromDocument(global::Couchbase.Lite.IDictionaryObject doc, DorvaLix.Couchbase.DatabaseBase database)
        {
            base.FromDocument(doc, database);
            LastRunTime = doc.GetDateOptional(nameof(LastRunTime));
        }
        public override global::Couchbase.Lite.MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            doc.SetDate(nameof(LastRunTime), LastRunTime);
            return doc;
        }

        public void Load()
        {
            // Only LastRunTime is copied from the stored document into this instance.
            var doc = Core.Get<NoteNotifier>(NotifierId);
            LastRunTime = doc.LastRunTime;
        }

        public void Save()
        {
            Core.Save(this);
        }


        #endregion
    }
}
