/*
 * Shows app, device and database details for an about screen, plus a viewer for the database log.
 * LogEntryModel wraps each log entry for display: it turns the date into local time and the area
 * enums into text through GetDescription. AboutModel subscribes to the current database's error
 * event on its first activation and unsubscribes on deactivation, showing the latest error
 * message. ShowLogCommand fills Items on the main thread with the log, newest first.
 */
using DorvaLix.Core;
using Elravan.API.Data.Tracking;
using Elravan.Couchbase;
using Elravan.Mobile.ViewModel.Private;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;

namespace Elravan.Mobile.ViewModel.Account
{
    /// <summary>
    /// Read-only wrapper over one log entry; every property reads straight from Entry on each
    /// access, so it keeps no state of its own.
    /// </summary>
    public class LogEntryModel : BindableBase
    {
        public LogEntryModel(ILogEntry entry)
        {
            Entry = entry;
        }

        public ILogEntry Entry { get; }

        public bool IsSuccess
        {
            get => Entry.IsSuccess;
        }

        public DateTime LogDate
        {
            // LocalDateTime converts the stored time to the device's zone, so an entry logged at
            // 12:00 UTC shows as 14:00 on a UTC+2 device.
            get => Entry.LogDate.LocalDateTime;
        }

        public string Area
        {
            get => Entry.LogArea.GetDescription();
        }

        public string SubArea
        {
            get => Entry.SubArea.GetDescription();
        }

        public string Data
        {
            get => Entry.Data;
        }

        public string Message
        {
            get => Entry.ExceptionMessage;
        }

        public string StackTrace
        {
            get => Entry.ExceptionStackTrace;
        }
    }

    public class AboutModel : CollectionViewModelBase<LogEntryModel>
    {
        private string _dbErrorMessage;
        private bool _logsShown;

        public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string,int>> ItemCounts { get; } = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, int>>();

        #region Initialization & Disposal

        public AboutModel() : base(null, null)
        {
            // The command can always execute; running it again reloads the list rather than
            // appending to it.
            ShowLogCommand = new Command(ShowLogCommandHandler, () => true);

            Title = Properties.Resources.About_Title;

            // Items is created here so ShowLogCommandHandler has a collection to clear and fill.
            Items = new ObservableCollectionExtended<LogEntryModel>();
        }

        #endregion

        #region Properites published to XAML

        public string AppVersion => AppInfo.VersionString;

        public string DeviceName => DeviceInfo.Name;

        public string DeviceModel => DeviceInfo.Model;

        public string DeviceManufacturer => DeviceInfo.Manufacturer;

        public string OsVersion => DeviceInfo.VersionString;

        public string ElravanVolume => Database.CurrentVolume;

        public string ElravanVolumeInUse => Database.Current.Volume.ToString();

        /// <summary>
        /// This is null when Database.Current has no User, so the binding shows nothing instead of
        /// throwing.
        /// </summary>
        public string AccountEmail => Database.Current.User?.Email;

        /// <summary>
        /// Each activation clears the last error. The IsActivated check attaches the handler only
        /// once, so activating twice does not deliver each error twice.
        /// </summary>
        public override async Task Activated(object sender = null)
        {
            DatabaseErrorMessage = null;

            if (!IsActivated)
            {
                Database.Current.DatabaseError += Current_DatabaseError;
            }

            IsActivated = true;

            await Task.CompletedTask;
        }

        /// <summary>
        /// Detaching matters because Database.Current outlives this model, and its event would
        /// otherwise keep the model alive and updating after the page is gone.
        /// </summary>
        public override async Task Deactivated()
        {
            if (IsActivated)
            {
                Database.Current.DatabaseError -= Current_DatabaseError;
                IsActivated = false;
            }

            await Task.CompletedTask;
        }

        public string DatabaseErrorMessage
        {
            get => _dbErrorMessage;
            set => SetProperty(ref _dbErrorMessage, value);
        }

        public DatabaseEBook EBook
        {
            get => Database.Current.EBookCB;
        }

        public DatabaseCore Core
        {
            get => Database.Current.CoreCB;
        }

        private void Current_DatabaseError(object sender, DorvaLix.Couchbase.DatabaseExceptionEventArgs e)
        {
            DatabaseErrorMessage = e.Exception.Message;
        }

        public Command ShowLogCommand { get; }

        public bool LogsShown
        {
            get => _logsShown;
            set => SetProperty(ref _logsShown, value);
        }

        /// <summary>
        /// The whole load runs on the main thread because Items and the busy flags are bound to the
        /// UI.
        /// </summary>
        private void ShowLogCommandHandler()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsBusy = true;
                ShowBusyIndicator = true;
                LogsShown = true;

                try
                {
                    // Newest entries first; the list is refilled, so running the command again
                    // does not repeat entries.
                    Items.Clear();
                    // OrderByDescending is a stable sort, so entries with equal dates keep the
                    // order in which GetLogEntries returned them.
                    foreach (var l in Database.Current.Log.GetLogEntries(false).OrderByDescending(l => l.LogDate))
                        Items.Add(new LogEntryModel(l));

                    // An empty log leaves HasItems false, so the view can show its empty state.
                    HasItems = Items.Count > 0;
                    IsBusy = false;
                    ShowBusyIndicator = false;
                }
                catch (Exception ex)
                {
                    // Any failure while reading or sorting the log is passed to SetError.
                    SetError(ex, false);
                }
            });
        }

        #endregion
    }
}
