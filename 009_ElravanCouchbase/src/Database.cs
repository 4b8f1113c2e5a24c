/*
 * Builds a manager over several child Couchbase databases (eBook, core, and optionally log,
 * previous eBook and working copy), and registers it as the shared Current when none exists yet.
 * The constructor creates each child and subscribes to its property changes, so the children's
 * busy state, busy message and open state are gathered into this object. OpenAsync does nothing
 * until UserId is non-empty, and SetUserAsync is the member here that sets it. Card and group
 * lookups try the working copy first and then fall back to the eBook and core stores.
 */
using Elravan.API.Data;
using Elravan.API.Data.User;
using System;
using System.Linq;
using System.Threading.Tasks;
using Couchbase;
using Couchbase.Core.IO.Serializers;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IUserBase = Elravan.API.Data.User.IUserBase;

namespace Elravan.Couchbase
{
    public class Database : DatabaseManager, IDatabaseManager
    {
        public bool UseAdChannel { get; }

        public bool OpenEBook { get; set; } = true;

        private User.User _user;

        public Database(string serverAddress, bool useServer = false, bool useMobile = true, bool isForGrid = false, bool loadPreviousVersion = false, char volume = '\0', bool useAdChannel = true, bool useLog = true)
            : base(serverAddress, useServer, useMobile)
        {
            UseAdChannel = useAdChannel;
            // A volume of '\0' means "use the default", which is the first letter of CurrentVolume
            // ('J').
            Volume = volume == '\0' ? CurrentVolume[0] : volume;

            // Only the first instance becomes Current; later instances leave the existing one in
            // place.
            if (Current == null)
                Current = this;

            EBookCB = new DatabaseEBook(this, isForGrid);
            EBook = EBookCB;
            AddDatabase(EBookCB);

            CoreCB = new DatabaseCore(this);
            Core = CoreCB;
            AddDatabase(CoreCB);

            if (useLog)
            {
                LogCB = new DatabaseLog(this);
                Log = LogCB;
                AddDatabase(LogCB);
                LogCB.PropertyChanged += ChildDb_PropertyChanged;
            }

            EBookCB.PropertyChanged += ChildDb_PropertyChanged;
            CoreCB.PropertyChanged += ChildDb_PropertyChanged;

            // The previous eBook and working copy are added straight to Databases rather than
            // through AddDatabase as the eBook, core and log stores are.
            if (loadPreviousVersion)
            {
                EBookPreviousCB = new DatabaseEBook(this, isForGrid);
                EBookPreviousCB.PropertyChanged += ChildDb_PropertyChanged;
                EBookPrevious = EBookPreviousCB;
                Databases.Add(EBookPreviousCB);
            }

            if (isForGrid)
            {
                WorkingCopyCB = new DatabaseWorkingCopy(this, true);
                WorkingCopyCB.PropertyChanged += ChildDb_PropertyChanged;
                WorkingCopy = WorkingCopyCB;
                Databases.Add(WorkingCopyCB);
            }
        }

        public IDatabaseEBook EBook { get; }
        public IDatabaseEBook EBookPrevious { get; }
        public DatabaseEBook EBookCB { get; }
        public DatabaseEBook EBookPreviousCB { get; }
        public IDatabaseWorkingCopy WorkingCopy { get; }
        public DatabaseWorkingCopy WorkingCopyCB { get; }
        public IDatabaseCoreBase Core { get; }
        public DatabaseCore CoreCB { get; }
        public IDatabaseLog Log { get; }
        public DatabaseLog LogCB { get; }

        public string DatabasePath { get; private set; }

        public char Volume { get; set; }

        public static string CurrentVolume => "JJJJ";
        public string CurrentVolumeLetter => CurrentVolume.Substring(0, 1);
        /// <summary>
        /// Steps the current letter back by one character, for example 'J' gives "I"; it is empty
        /// when no previous eBook was loaded.
        /// </summary>
        public string PreviousVolumeLetter => EBookPrevious == null ? string.Empty : ((char)(CurrentVolumeLetter[0] - 1)).ToString();

        public static new Database Current { get => (Database)DatabaseManager.Current; set => DatabaseManager.Current = value; }
        public IUserBase User => _user;
        public IUserType UserType { get; protected set; }
        public async Task SetUserAsync(IUserBase user, bool fireChanged)
        {
            // A null user resets UserId to Guid.Empty, which stops OpenAsync from opening
            // anything.
            UserId = ((IDataObject) user)?.RowId ?? Guid.Empty;
            // The field takes the user only if it is a User.User; any other IUserBase leaves it
            // null.
            SetProperty(ref _user, user as User.User);
            var userType = await Core?.GetUserTypeAsync(user?.UserTypeId);
            UserType = userType;
            // UserChanged is raised only when the caller asks for it, after UserType has been
            // loaded.
            if (fireChanged)
                UserChanged?.Invoke(this, new UserChangedEventArgs(_user));
        }

        public event EventHandler<UserChangedEventArgs> UserChanged;
        
        public Guid? FirmId => User?.FirmGuid;
        public bool HasCurrentVolume
        {
            get
            {
                // Checks the user's volumes against the letter of the shared Current instance, not
                // this one.
                if (User is User.User user)
                    if (user.Volumes.FirstOrDefault(v => v.Volume == Current.CurrentVolumeLetter) != null)
                        return true;
                return false;
            }
        }

        public bool InUserUpdating { get; set; }

        public async Task UpdateLastActivityDate(User.User user = null)
        {
            try
            {
                // With no argument it updates the signed-in user; with no user or no core store it
                // returns without saving.
                if (user == null)
                    user = User as User.User;
                if (user == null || Core == null)
                    return;

                InUserUpdating = true;
                user.LastActivityDate = DateTimeOffset.Now;
                // Any exception from the save is caught and ignored, so callers never see a
                // failure here.
                await Core.SaveUserAsync(user, false);
            }
            catch
            {
            }
        }

        public async Task<ICard> GetCardAsync(Guid? rowId, bool isUserCard = false)
        {
            if (!rowId.HasValue)
                return null;

            // User cards come only from the core store and skip the working copy and eBook lookup.
            if (isUserCard)
                return await Core.GetCardAsync(rowId.Value, true).ConfigureAwait(false);

            ICard card = null;
            // A card in the working copy takes precedence over the same row id in the eBook store.
            if (WorkingCopy != null)
                card = await WorkingCopy.GetListingAsync(rowId.Value).ConfigureAwait(false);
            if (card == null)
                card = await EBook.GetListingAsync(rowId.Value).ConfigureAwait(false);

            return card;
        }

        public async Task<ICardGroup> GetGroupAsync(Guid? rowId)
        {
            if (!rowId.HasValue)
                return null;

            ICardGroup group = null;
            // Groups are searched in three stores in turn (working copy, eBook, core), and the
            // first hit wins.
            if (WorkingCopy != null)
                group = await WorkingCopy.GetGroupAsync(rowId).ConfigureAwait(false);
            if (group == null)
                group = await EBook.GetGroupAsync(rowId).ConfigureAwait(false);
            if (group == null)
                group = await Core.GetGroupAsync(rowId).ConfigureAwait(false);

            return group;
        }

        PlatformCodes IDatabaseManager.PlatformCode => base.PlatformCode;

        public override async Task OpenAsync(string pathName, bool openMobileUsingAsync = false, ClusterOptions serverOptions = null)
        {
            // Calling it again after a successful open does nothing.
            if (IsReady)
                return;

            EBookCB.Initialize();
            EBookPreviousCB?.Initialize();

            DatabasePath = pathName;

            // Without a user id, neither the server nor the mobile store is opened and IsReady
            // stays unchanged.
            if (UserId != Guid.Empty)
            {
                // When mobile is used but OpenEBook is false, the eBook stores are taken out of
                // Databases while base.OpenAsync runs, then put back afterwards so they stay
                // registered.
                if (UseMobile && !OpenEBook)
                {
                    Databases.Remove(EBookCB);
                    if (EBookPreviousCB != null)
                    {
                        Databases.Remove(EBookPreviousCB);
                    }
                }

                if (UseServer)
                {
                    await OpenForServer(serverOptions);
                }

                if (UseMobile)
                {
                    await base.OpenAsync(pathName, openMobileUsingAsync);
                }

                if (UseMobile && !OpenEBook)
                {
                    Databases.Add(EBookCB);
                    if (EBookPreviousCB != null)
                    {
                        Databases.Add(EBookPreviousCB);
                    }
                }
            }
        }

        public async Task OpenForServer(ClusterOptions options = null)
        {
            // IsReady guards against opening twice; it is set only after the cluster open
            // completes.
            if (IsReady)
                return;
            EBookCB.Initialize();
            EBookPreviousCB?.Initialize();
            // The credentials handler is removed again in CloseForServer, so that a close followed
            // by a reopen does not subscribe it twice.
            NeedGatewayCredentials += Database_NeedGatewayCredentials;
            if (options == null)
            {
                // When no options are given, the cluster connects to the host of ServerUri with
                // compression on, DNS SRV resolution and config polling off, a 5 second key-value
                // timeout, and a serializer that preserves object references.
                var settings = new JsonSerializerSettings {ContractResolver = new DefaultContractResolver(), PreserveReferencesHandling = PreserveReferencesHandling.Objects};
                options = new ClusterOptions
                {
                    ConnectionString = $"couchbase://{ServerUri.Host}",
                    Compression = true,
                    UserName = "SERVER_USERNAME",
                    Password = "SERVER_PASSWORD",
                    Serializer = new DefaultSerializer(settings, settings),
                    EnableDnsSrvResolution = false,
                    EnableConfigPolling = false,
                    KvTimeout = TimeSpan.FromSeconds(5),
                };
            }
            await base.OpenAsync(null, false, options);
            IsReady = true;
        }

        public void CloseForServer()
        {
            if (!IsReady)
                return;
            NeedGatewayCredentials -= Database_NeedGatewayCredentials;
            // Closes every child store and disposes the cluster before clearing IsReady, so a
            // later OpenForServer will run again.
            CoreCB.Close(false);
            LogCB?.Close(false);
            EBookCB.Close(false);
            WorkingCopyCB?.Close(false);
            EBookPreviousCB?.Close(false);
            TheCluster?.Dispose();
            IsReady = false;
        }

        private void Database_NeedGatewayCredentials(object sender, NeedAuthTypeCredentialsEventArgs e)
        {
            e.Username = "SYNC_USERNAME";
            e.Password = "SYNC_PASSWORD";
        }

        private void ChildDb_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The busy message of whichever child raised the change is copied up to this
                // manager.
                case nameof(BusyMessage):
                    BusyMessage = (sender as BindableBase)?.BusyMessage;
                    break;

                case nameof(DatabaseBase.IsDatabaseOpen):
                    // The manager is marked closed only when the eBook, core and working copy
                    // stores are all closed; the log and previous eBook are not checked.
                    if (!EBookCB.IsDatabaseOpen && !CoreCB.IsDatabaseOpen && !(WorkingCopyCB?.IsDatabaseOpen).GetValueOrDefault(false))
                    {
                        IsReady = false;
                        BusyMessage = "Closed";
                    }
                    break;

                case nameof(IsBusy):
                    // The manager is busy while any of the core, eBook, log or working copy stores
                    // is busy.
                    IsBusy = CoreCB.IsBusy || EBook.IsBusy || (LogCB?.IsBusy).GetValueOrDefault(false) || (WorkingCopy?.IsBusy).GetValueOrDefault(false);
                    break;
            }
        }
    }
}
