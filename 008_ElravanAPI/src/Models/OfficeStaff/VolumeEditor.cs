/*
 * A view model for choosing which users of a company are assigned to a directory volume, within a
 * user allowance derived from that volume. Items holds one wrapper per user, and a wrapper's
 * IsSelected marks the user as assigned. Selection changes and collection changes both feed
 * CheckUserCount, which recomputes the selected count and the over-allowance flag that IsValid
 * reports. InitializeAsync or SetUsers must fill Items before the commands have anything to act
 * on. Save sends the currently selected users back to the database.
 */
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Models.Account;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elravan.API.Models.OfficeStaff
{
    /// <summary>
    /// Carries the user whose selection changed, and whether that user is now selected.
    /// </summary>
    public class UserAddedRemovedEventArgs : EventArgs
    {
        public UserAddedRemovedEventArgs(IUserBase user)
        {
            User = user;
        }

        public IUserBase User { get; }
        public bool IsSelected { get; set; }
    }

    public class VolumeEditorModel<V> : CollectionViewModel<UserWrapper<V>>, IViewModelItem where V : IUserVolume, new()
    {
        private bool _isInitialized;
        private bool _tooManyUsers;
        private int _selectedUserCount;
        private int _userCount;
        public VolumeEditorModel(IDirectoryVolume volume, IDatabaseCoreBase database, ICommandCreator creator) : base(creator)
        {
            Creator = creator;
            Volume = volume;
            Database = database;
            // UserCount is the allowance taken from the volume, not the number of items, and the
            // Quantity setter recomputes it.
            UserCount = Volume.UserCount();

            AddAllUsersCommand = creator.CreateCommand(new Action(AddAllUsers));
            RemoveAllUsersCommand = creator.CreateCommand(new Action(RemoveAllUsers));
            SuggestUsersCommand = creator.CreateCommand(new Action(SuggestUsers));
            // The lambda is async void, so the command returns to its caller as soon as the first
            // await yields.
            CopyFromVolumeCommand = creator.CreateCommand<string>(new Action<string>(async (s) => await CopyFromVolumeAsync(s)));

            SaveCommand = creator.CreateCommand(new Action(async () => await Save()));
            CancelCommand = creator.CreateCommand(new Action(async () => await DoCancel()));

            // With TrackItemPropertyChanged on, property changes on any wrapper surface through
            // ItemPropertyChanged.
            Items = new DorvaLix.Core.ObservableCollectionExtended<UserWrapper<V>>(){TrackItemPropertyChanged=true};
            Items.ItemPropertyChanged += Items_ItemPropertyChanged;
            // A user added or removed changes the count as much as a selection does.
            Items.CollectionChanged += (s, e) => CheckUserCount();
        }

        protected ICommandCreator Creator { get; }

        private bool _isModal;
        public bool IsModal
        {
            get
            {
                return _isModal;
            }
            set
            {
                SetProperty(ref _isModal, value);
            }
        }

        public bool HasItem
        {
            get
            {
                // Always true, even while Items is empty.
                return true;
            }
        }

        private bool _isModified;
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                SetProperty(ref _isModified, value);
            }
        }

        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            protected set
            {
                SetProperty(ref _isInitialized, value);
            }
        }

        public IDirectoryVolume Volume { get; }

        /// <summary>
        /// Changing the quantity can change the allowance, so HasTooManyUsers can flip even though
        /// no selection has changed.
        /// </summary>
        public int Quantity
        {
            get
            {
                return Volume.Quantity;
            }
            set
            {
                Volume.Quantity = value;
                // UserCount is refreshed from the new quantity before the check runs against it.
                UserCount = Volume.UserCount();
                CheckUserCount();
                OnPropertyChanged();
            }
        }
        public IDatabaseCoreBase Database { get; }

        public int UserCount
        {
            get
            {
                return _userCount;
            }
            protected set
            {
                SetProperty(ref _userCount, value);
            }
        }

        public bool HasTooManyUsers
        {
            get
            {
                return _tooManyUsers;
            }
            protected set
            {
                SetProperty(ref _tooManyUsers, value);
            }
        }

        public int SelectedUserCount
        {
            get
            {
                return _selectedUserCount;
            }
            protected set
            {
                SetProperty(ref _selectedUserCount, value);
            }
        }

        public IEnumerable<IUserBase> SelectedUsers
        {
            get
            {
                // The query is deferred, so each enumeration reads the current selections, and
                // Save takes a snapshot with ToList.
                return Items.Where(w => w.IsSelected).Select(w => w.User);
            }
        }
		
        public event EventHandler<UserAddedRemovedEventArgs> UserAddedRemoved;
        private void Items_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only selection changes matter here; changes to any other wrapper property are
            // ignored.
            if (e.PropertyName == "IsSelected")
            {
                CheckUserCount();
                // Before initialization completes, selection changes still update the counts but
                // raise no UserAddedRemoved.
                if (IsInitialized)
                {
                    if (sender is UserWrapper<V> wrapper)
                    {
                        UserAddedRemoved?.Invoke(sender, new UserAddedRemovedEventArgs(wrapper.User) { IsSelected = wrapper.IsSelected });
                    }
                }
            }
        }

        protected void CheckUserCount()
        {
            SelectedUserCount = Items.Count(v => v.IsSelected);
            // For example, with an allowance of 5, six selected users set the flag, while exactly
            // five do not.
            HasTooManyUsers = SelectedUserCount > UserCount;
            // SelectedUsers has no backing field, so its change notification is raised by hand.
            OnPropertyChanged("SelectedUsers");
        }

        public virtual async Task InitializeAsync()
        {
            // Loading happens once, and later calls do nothing even if the volume or the database
            // contents have changed.
            if (!IsInitialized)
            {
                // Without a database, Items is left as it is, whether empty or filled by SetUsers,
                // and is still marked initialized.
                if (Database!=null)
                {
                    // Because of ConfigureAwait(false), the following Items.Add calls may run on a
                    // thread-pool thread rather than the caller's context.
                    var users = await Database.GetUsersInCompanyAsync(Volume.ListingId).ConfigureAwait(false);
                    foreach (var u in users.OrderBy(u => u.FullNameLF()))
                    {
                        var user = u as IUserWithVolumes<V>;
                        if (user == null)
                        {
                            // One user of the wrong type stops the load partway; users added
                            // earlier stay in Items, and IsInitialized remains false.
                            throw new NotSupportedException("Users must be of type IUserWithVolumes<V>");
                        }
                        var wrapper = new UserWrapper<V>(user);
                        // A user starts selected when any of their volumes has the same Volume
                        // value as the edited volume.
                        if (user.Volumes.FirstOrDefault(v => v.Volume == Volume.Volume) != null)
                        {
                            wrapper.IsSelected = true;
                        }
                        Items.Add(wrapper);
                    }
                }
                CheckUserCount();
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Unlike InitializeAsync, this keeps the given order, does no type check and leaves
        /// IsInitialized unchanged; Clear and Add refresh the counts through CollectionChanged.
        /// </summary>
        public virtual void SetUsers(List<IUserWithVolumes<V>> users)
        {
            Items.Clear();
            foreach (var u in users)
            {
                var wrapper = new UserWrapper<V>(u);
                if (u.Volumes.FirstOrDefault(v => v.Volume == Volume.Volume) != null)
                {
                    wrapper.IsSelected = true;
                }
                Items.Add(wrapper);
            }
        }

        public ICommand AddAllUsersCommand { get; }
        protected virtual void AddAllUsers()
        {
            Items.TrackItemPropertyChanged = false;
            foreach (var u in Items)
            {
                u.IsSelected = true;
            }
            Items.TrackItemPropertyChanged = true;
            CheckUserCount();
        }
        public ICommand RemoveAllUsersCommand { get; }
        protected virtual void RemoveAllUsers()
        {
            Items.TrackItemPropertyChanged = false;
            foreach (var u in Items)
            {
                u.IsSelected = false;
            }
            Items.TrackItemPropertyChanged = true;
            CheckUserCount();
        }
        public ICommand SuggestUsersCommand { get; }
        protected virtual void SuggestUsers()
        {
            Items.TrackItemPropertyChanged = false;
            var i = 0;
            // The sort key is LastActivityDate when it is later than LastLoginDate, and otherwise
            // LastLoginDate, with MinValue when that is null, so such users sort last.
            foreach (var u in Items.OrderByDescending(u => u.User.LastActivityDate > u.User.LastLoginDate ? u.User.LastActivityDate : u.User.LastLoginDate ?? DateTimeOffset.MinValue))
            {
                i++;
                // For example, with an allowance of 3 and five users, the three most recently
                // active are selected and the other two are cleared.
                u.IsSelected = i <= UserCount;
            }
            Items.TrackItemPropertyChanged = true;
            CheckUserCount();
        }

        public ICommand CopyFromVolumeCommand { get; }
        protected virtual async Task CopyFromVolumeAsync(string sourceVolume)
        {
            ErrorMessage = null;

            var volumes = await Database.GetVolumesForDirectoryAsync(Volume.ListingId).ConfigureAwait(false);
            // The source volume name is turned into a book year and then a volume letter, which
            // indexes the directory's volumes; a null entry counts as not found.
            var s_volume = volumes[Elravan.API.Data.IVolumeExtensions.VolumeLetterFromBookYear(Elravan.API.Data.IVolumeExtensions.BookYearFromVolume(sourceVolume))];
            if (s_volume == null)
            {
                ErrorMessage = "Source volume not found.";
                return;
            }
            // The quantity is copied first, so the allowance matches the source before its
            // selections are applied.
            Quantity = s_volume.Quantity;
            // A separate editor loads the source volume's assignments, and users are matched to it
            // by RowId.
            var editor = new VolumeEditorModel<V>((IDirectoryVolume)s_volume, Database, Creator);
            await editor.InitializeAsync().ConfigureAwait(false);
            // Tracking stays on here, so each change passes through Items_ItemPropertyChanged, and
            // users missing from the source end up deselected.
            foreach (var user in Items)
            {
                var s_user = editor.Items.FirstOrDefault(u => u.User.RowId == user.User.RowId);
                user.IsSelected = s_user?.IsSelected ?? false;
            }
            CheckUserCount();
        }

        public override bool IsValid(out List<ValidationResult> results)
        {
            results = new List<ValidationResult>();
            var retval = true;
            if (HasTooManyUsers)
            {
                // The message is formatted with the allowance and the total number of items, both
                // with thousands separators.
                results.Add(new ValidationResult($"{String.Format(Resources.VolumeEditor_TooManyUsers, UserCount.ToString("N0"),Items.Count.ToString("N0"))}"
                    , new string[] { nameof(HasTooManyUsers) }));
                retval = false;
            }
            return retval;
        }

        public ICommand SaveCommand { get; }
        public async virtual Task Save()
        {
            // Only selected users are passed on, and IsModified is not changed here.
            await Database.UpdateDirectoryVolumeAsync(Volume, SelectedUsers.ToList());
        }
        public ICommand CancelCommand { get; protected set; }
        protected async virtual Task DoCancel()
        {
            if (IsModified)
            {
                return;
            }
            await Task.CompletedTask;
        }
    }
}
