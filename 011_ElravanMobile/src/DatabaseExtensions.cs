using System;
using System.Threading.Tasks;
using Elravan.API.Data.User;
using DorvaLix.Couchbase;
using Elravan.Couchbase;

namespace Elravan.Mobile
{
    public static class DatabaseExtensions
	{
		/// <summary>
		/// The database Open last ran for in full (a new Database, as a new App makes, opens in
		/// full); Suspend, CloseAndStopSync and DeleteUserData reset it so the next Open runs in full.
		/// </summary>
		static Database _openCalled;

		public static async Task Open(this Database database, bool startReplicators = true, bool openEBook = true)
		{
			try
			{
				// Once opened, a later call only opens the e-book databases if asked and they are
				// closed; volume and replicator settings are left as they were.
				if(database.IsReady || _openCalled == database)
				{
                    if (openEBook && !database.EBookCB.IsDatabaseOpen)
                    {
                        database.EBookCB.AutoStartReplicator = true;
                        await database.EBookCB.OpenAsync(Settings.EBookPath);
                        if (database.EBookPreviousCB != null)
                            await database.EBookPreviousCB.OpenAsync(Settings.EBookPath);
                    }

                    return;
				}

                database.Volume = Settings.VolumeInUse;

                database.OpenEBook = openEBook;

                    // With startReplicators false no database, the e-book included, starts syncing
                    // on open.
                    if (!startReplicators)
                {
                    foreach (DatabaseBase d in database.Databases)
                        d.AutoStartReplicator = false;
                }
                else
                {
                    // Sync is turned back on where an earlier Open(false), as DeleteUserData's, left it off.
                    foreach (DatabaseBase d in database.Databases)
                        d.AutoStartReplicator = d != database.EBookCB || openEBook;
                }

                await database.OpenAsync(Settings.EBookPath).ConfigureAwait(false);

                // Reading replicator status here must not fail the open, so any error is swallowed
                // and BusyMessage may stay unset.
                try
                {
                    foreach (DatabaseBase d in database.Databases)
                        d.BusyMessage = d.Replicator?.Status.Activity.ToString();
                }
                catch
                { }
                // Nothing opens without a user (a resume while signed out), so the next Open runs in full.
                _openCalled = database.IsReady ? database : null;
			}
			catch
			{
				throw;
			}
		}

		public static async Task CloseAndStopSync(this Database database)
		{
            try
            {
                // Any failure while closing is swallowed, so callers cannot tell whether the close
                // worked. The replicators stop first: a closed database's replicator would go on
                // syncing it.
                foreach (DatabaseBase d in database.Databases)
                    d.StopReplicator(true);
                await database.CloseAsync();
            }
            catch
            { }
            // The next Open after signing in again opens the databases in full.
            _openCalled = null;
        }

		public static void Suspend(this Database database)
		{
			if (!database.IsReady)
				return;

            foreach (DatabaseBase d in database.Databases)
            {
                // Every replicator but the core one stops; the core keeps syncing while suspended.
                if (d != database.Core) //keep core replicator open
                    d.StopReplicator();
            }
            _openCalled = null;
        }

		public static async Task<bool> Resume(this Database database)
		{
            try
            {
                // A missing user is reloaded from the core database by the stored UserId before
                // replication restarts.
                if (database.User == null)
                {
                    IUserBase user = await database.Core.GetUserAsync(database.UserId).ConfigureAwait(false);
                    await database.SetUserAsync(user, true).ConfigureAwait(false);
                }

                foreach (DatabaseBase d in database.Databases)
                {
                    if (d == database.EBook)
                        EBook_PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs("IsDatabaseOpen"));
                    else
                        d.StartReplicator(true, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                // On any failure the databases are closed and fully reopened, and the call then
                // returns false.
                Microsoft.AppCenter.AppCenterLog.Info("RESUME", "Exception on resume - trying Open", ex);
                try
                {
                    await database.CloseAsync().ConfigureAwait(false);
                }
                catch (Exception cex)
                {
                    Microsoft.AppCenter.AppCenterLog.Info("RESUME", "Exception on close during resume", cex);
                }

                await Open(database).ConfigureAwait(false);
            }
			return false;
        }

        public static async Task DeleteUserData(this Database database)
        {
            // Opens with replicators off so no sync starts before the user databases are closed.
            await database.Open(false).ConfigureAwait(false);

            foreach (DatabaseBase d in database.Databases)
            {
                // The e-book is kept. Databases already open may still be syncing, so their
                // replicators stop first and none is skipped as busy.
                if (d != database.EBook)
                {
                    d.StopReplicator(true);
                    try
                    {
                        d.Close(true);
                    }
                    catch
                    {
                    }
                }
            }

            // Clearing both flags makes the next Open redo the full set-up.
            _openCalled = null;
            database.IsReady = false;
        }

        /// <summary>
        /// An open e-book syncs again; a closed one starts syncing when it is next opened.
        /// </summary>
        static void EBook_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDatabaseOpen" && Database.Current.EBookCB.IsDatabaseOpen)
                Database.Current.EBookCB.StartReplicator(true, false);
        }
    }
}
