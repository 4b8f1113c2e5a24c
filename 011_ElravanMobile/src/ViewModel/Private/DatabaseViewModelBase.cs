/*
 * Base for single-page view models that need a database: Activated opens it once and runs
 * DoInitNowThatDatabaseIsOpen either immediately or, if the database is not yet open, from a
 * PropertyChanged handler when IsDatabaseOpen becomes true. Unlike the collection base it
 * registers no change listener; initialisation only records activity and raises DatabaseIsOpen.
 */
using DorvaLix.Couchbase;
using System;
using System.Threading.Tasks;
using Elravan.Couchbase;
using System.ComponentModel;

namespace Elravan.Mobile.ViewModel.Private
{
    public class DatabaseViewModelBase : GenericViewModelBase
    {
        private bool _isDatabaseAttached;

        public DatabaseViewModelBase(DatabaseBase databaseNeeded)
        {
            DatabaseNeeded = databaseNeeded;
        }

        protected DatabaseBase DatabaseNeeded { get; }

        public override async Task Activated(object sender = null)
        {
            if (DatabaseNeeded != null && !_isDatabaseAttached)
            {
                await Database.Current.Open();
                if (DatabaseNeeded.IsDatabaseOpen)
                {
                    await DoInitNowThatDatabaseIsOpen();
                }
                else
                {
                    DatabaseNeeded.PropertyChanged += Database_PropertyChanged;
                }
                // Marks the attachment in both branches, so later activations do nothing.
                _isDatabaseAttached = true;
            }
        }

        private async void Database_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDatabaseOpen")
            {
                if (DatabaseNeeded?.IsDatabaseOpen ?? false)
                {
                    // Detaching first ensures initialisation runs once per attachment.
                    DatabaseNeeded.PropertyChanged -= Database_PropertyChanged;
                    await DoInitNowThatDatabaseIsOpen();
                }
            }
        }

        /// <summary>
        /// Overrides should call this base so DatabaseIsOpen is still raised.
        /// </summary>
        protected virtual async Task DoInitNowThatDatabaseIsOpen()
        {
            await Database.Current.UpdateLastActivityDate();
            DatabaseIsOpen?.Invoke(this, EventArgs.Empty);
            await Task.CompletedTask;
        }

        public event EventHandler DatabaseIsOpen;
    }
}
