/*
 * Base for collection view models that wait for a database to be open before initialising, then
 * watch its document changes. Activated opens the database once; if it is already open,
 * DoInitNowThatDatabaseIsOpen runs at once, otherwise a PropertyChanged handler runs it when
 * IsDatabaseOpen turns true. Initialisation registers a change listener whose token Dispose later
 * removes, and ChangeListener passes each changed document ID that starts with a configured prefix
 * to the overridable DocumentChanged.
 */
using DorvaLix.Core.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using DorvaLix.Couchbase;
using Couchbase.Lite;
using Database = Elravan.Couchbase.Database;
using DorvaLix.Xamarin.Forms.Model;

namespace Elravan.Mobile.ViewModel.Private
{
    public class CollectionViewModelBase<T> : CollectionViewModel<T>, IDisposable
    {
        private bool _isDatabaseAttached;
        private bool _canNavigateBack;
        /// <summary>
        /// Document ID prefixes to react to; when null, ChangeListener ignores every change.
        /// </summary>
        private readonly string[] _documentTypeFilter;
        private ListenerToken _listenerToken;
        private bool _hasItems;

        protected CollectionViewModelBase(DatabaseBase databaseNeeded, string[] documentTypeFilter = null) : base(new CommandCreator())
        {
            _documentTypeFilter = documentTypeFilter;
            DatabaseNeeded = databaseNeeded;
            // When Navigation is null the lifted comparison yields false, so back navigation
            // starts disabled.
            CanNavigateBack = FrameModel.Current.Navigation?.NavigationStack.Count > 0;
            NavigateBackCommand = new Command(
                async () =>
                {
                    await FrameModel.Current.Navigation.PopAsync();
                },
                () => CanNavigateBack);
        }

        /// <summary>
        /// Both steps depend on _isDatabaseAttached, so an instance that was never activated with a
        /// database detaches nothing; the change listener is removed only while the database is
        /// still open.
        /// </summary>
        public virtual void Dispose()
        {
            if (_isDatabaseAttached)
            {
                DatabaseNeeded.PropertyChanged -= Database_PropertyChanged;
            }
            if (_isDatabaseAttached)
            {
                if (DatabaseNeeded?.IsDatabaseOpen ?? false)
                {
                    DatabaseNeeded.Database.RemoveChangeListener(_listenerToken);
                }
            }
        }

        protected DatabaseBase DatabaseNeeded { get; }

        public bool CanNavigateBack
        {
            get { return _canNavigateBack; }
            set { SetProperty(ref _canNavigateBack, value); }
        }

        public bool HasItems
        {
            get { return _hasItems; }
            set { SetProperty(ref _hasItems, value); }
        }

        public Command NavigateBackCommand { get; }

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
                // Set in both branches so a second Activated call neither reopens the database nor
                // subscribes the handler twice.
                _isDatabaseAttached = true;
            }
        }

        private void ChangeListener(object sender, DatabaseChangedEventArgs args)
        {
            if (_documentTypeFilter == null) return;
            foreach (string docId in args.DocumentIDs)
            {
                foreach (string filter in _documentTypeFilter)
                {
                    // A document matching several prefixes is passed to DocumentChanged once per
                    // matching prefix.
                    if (docId.StartsWith(filter))
                    {
                        DocumentChanged(docId);
                    }
                }
            }
        }

        protected virtual void DocumentChanged(string documentId) { }

        private async void Database_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDatabaseOpen")
            {
                if (DatabaseNeeded?.IsDatabaseOpen ?? false)
                {
                    // Unsubscribing before initialising keeps later IsDatabaseOpen notifications
                    // from running initialisation again.
                    DatabaseNeeded.PropertyChanged -= Database_PropertyChanged;
                    await DoInitNowThatDatabaseIsOpen();
                }
            }
        }

        /// <summary>
        /// Overrides should call this base so the change listener is registered and DatabaseIsOpen
        /// is raised.
        /// </summary>
        protected virtual async Task DoInitNowThatDatabaseIsOpen()
        {
            _listenerToken = DatabaseNeeded.Database.AddChangeListener(ChangeListener);
            Database.Current.UpdateLastActivityDate();
            DatabaseIsOpen?.Invoke(this, EventArgs.Empty);
            await Task.CompletedTask;
        }

        public event EventHandler DatabaseIsOpen;
    }
}
