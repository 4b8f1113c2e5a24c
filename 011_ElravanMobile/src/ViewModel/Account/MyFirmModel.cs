using Elravan.Mobile.View.Account;
using Elravan.Mobile.ViewModel.OfficeStaff;
using Elravan.Mobile.ViewModel.Private;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Models.Account;
using Elravan.API.Security;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;
using User = Elravan.Couchbase.User.User;
using UserVolume = Elravan.Couchbase.User.UserVolume;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using XE = Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Account
{
    /// <summary>
    /// Staff management for a firm; it may open its own server database, which async disposal
    /// closes.
    /// </summary>
    public class MyFirmModel : Elravan.API.Models.Account.MyFirmModel<UserVolume>, IDisposable, IAsyncDisposable
    {
        public MyFirmModel(IUserWithVolumes<UserVolume> user, Guid? firmId = null) : 
            base(user, Database.Current, new CommandCreator(), new MessageDisplay(), firmId)
        {
        }

        #region Disposal

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in 'DisposeAsyncCore' method
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            // Perform async cleanup.
            await DisposeAsyncCore();

            System.GC.SuppressFinalize(this);
        }

        protected virtual async ValueTask DisposeAsyncCore()
        {
            // Closes only the ready Database this model opened, so disposing an unopened manager or
            // the app's own does nothing.
            if (Manager is Database db && db != Database.Current && db.IsReady)
                await db.CloseAsync();
        }

        #endregion

        private bool _isDatabaseBusy;

        public bool IsDatabaseBusy
        {
            get => _isDatabaseBusy;
            protected set => SetProperty(ref _isDatabaseBusy, value);
        }

        /// <summary>
        /// The cast assumes the base always passes an IDirectoryVolume; any other type throws.
        /// </summary>
        protected override void CreateVolumeEditorModel(IVolumeAndQuantity volume)
        {
            VolumeModel = new VolumeEditorModel((IDirectoryVolume)volume, Manager.Core, new CommandCreator());
        }

        protected override async Task ViewProfileCommandHandler()
        {
            var detailPage = new ViewProfile();

            await FrameModel.Current.Navigation.PushAsync(detailPage);
        }

        protected override async Task EmailCommandHandler(IUserBase user)
        {
            // A missing or blank address is ignored rather than opening an empty email.
            if (!string.IsNullOrWhiteSpace(user?.Email))
            {
                await XE.Email.ComposeAsync(string.Empty, string.Empty, new [] { user.Email });
            }
        }

        protected override async Task PhoneCommandHandler(IUserBase user)
        {
            // Only a work phone is dialled; a blank number is ignored.
            if (!string.IsNullOrWhiteSpace(user?.WorkPhone))
            {
                PhoneDialer.Open(user.WorkPhone);
            }

            await Task.CompletedTask;
        }

        protected override async Task EditUserHandler(UserWrapper<UserVolume> user)
        {
            var detailPage = new EditProfile(user.User, false, Manager);

            detailPage.ItemSaved += Editor_ItemSaved;

            await FrameModel.Current.Navigation.PushModalAsync(detailPage);
        }

        /// <summary>
        /// Matched by reference, so only the very instance shown in the volume list is refreshed.
        /// </summary>
        private void Editor_ItemSaved(object sender, IUserBase e)
        {
            var existingWrapper = VolumeModel?.Items.FirstOrDefault(w => w.User == e);

            if (existingWrapper == null)
                return;

            // The wrapped user properties needs to be updated
            UserWrapper.Copy(e, existingWrapper.User);

            // Let any editors (should only be one) know to uptda
            // TO TRY TO NOTIFY THE VIEW MODELS THAT ARE MONITORING THIS USER WRAPPER INSTANCE
            existingWrapper.SendUpdate();
        }

        protected override async Task AddUserCommandHandler()
        {
            var detailPage = new EditProfile(await Manager.Core.CreateUserForFirmAsync(FirmIdOverride), true, Manager);

            detailPage.ItemSaved += Editor_ItemAdded;
            
            await FrameModel.Current.Navigation.PushModalAsync(detailPage);
        }

        private void Editor_ItemAdded(object sender, IUserBase e)
        {
            // With no volume editor there is no list to add the new user to.
            if (VolumeModel == null)
                return;

            // The user was saved to the volume indicated.  We can add it to the collection after
            // getting the wrapper instance with the correct settings set up
            var newUser = new UserWrapper<UserVolume>(e as User);

            // Listed first, so selecting it below goes through the editor's change tracking
            VolumeModel.Items.Add(newUser);

            // Is the volume not at capacity?  We then auto-select the user to be on the volume.
            // The ability for the person to add the user implies that have the availability first.  So this
            // will only get used if the system default gets changed to a max in future causing a dissonance.
            if (VolumeModel.SelectedUserCount < VolumeModel.UserCount && VolumeModel.SaveCommand.CanExecute(null))
            {
                newUser.IsSelected = true;

                VolumeModel.SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Opens a separate server connection for this volume; the busy flag frames the open, and is
        /// cleared whether or not it opens.
        /// </summary>
        protected override async Task<IDatabaseManager> CreateManagerForAgentUsingServerAsync()
        {
            // Inform the UI that we are busy doing some work
            MainThread.BeginInvokeOnMainThread(() => IsDatabaseBusy = true);

            var manager = new Database(
                Settings.DatabaseServerAddress,
                // We want to use this database connection for listing staff assigned to this volume (especially under server-reduced work loads)
                true,
                // We are going to be updating users
                false,
                // We are going to be updating this volume so we don't want to entire replicated database in the emulator
                false,
                // We don't do resetting so no need to create an admin account if one does not exit
                false,
                // Make sure to only use the volume on this instance that the current database is using
                Database.Current.Volume,
                true,
                true){ UserId = Database.Current.UserId, PlatformCode = DorvaLix.Xamarin.Forms.PlatformSpecific.PlatformCode };

            try
            {
                await manager.OpenForServer();
            }
            finally
            {
                // Inform the UI that we are no longer doing work
                MainThread.BeginInvokeOnMainThread(() => IsDatabaseBusy = false);
            }

            return manager;
        }

        protected override IVolumeAndQuantity CreateVolumeForAgent()
        {
            return new DirectoryVolume(Item as Directory)
            {
                Volume = Manager.CurrentVolumeLetter,
                // The system handles assigning quantities.  There is currently a max of 1 per agent, yp.
                Quantity = 1,
                CreateUserId = Manager.UserId,
                CreateDate = DateTimeOffset.Now
            };
        }
    }
}
