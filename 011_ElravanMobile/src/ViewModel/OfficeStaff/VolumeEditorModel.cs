/*
 * Fills a volume's user list for the shared volume editor. It loads the users of the volume's
 * listing company and adds each one on the main thread, sorted by FullNameLF. Users who already
 * hold the volume start out selected.
 */
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Models.Account;
using Elravan.Couchbase.User;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.OfficeStaff
{
    /// <summary>
    /// This class is here to override some things to provide thread safety
    /// </summary>
    public class VolumeEditorModel : Elravan.API.Models.OfficeStaff.VolumeEditorModel<Elravan.Couchbase.User.UserVolume>
    {
        public VolumeEditorModel(IDirectoryVolume volume, IDatabaseCoreBase database, ICommandCreator creator)
            : base(volume, database, creator)
        {
        }

        /// <summary>
        /// Runs once; later calls return at once. With no Database, it marks itself initialized
        /// without loading users.
        /// </summary>
        public async override Task InitializeAsync()
        {
            if (IsInitialized)
            {
                return;
            }

            if (Database != null)
            {
                // ConfigureAwait(false) lets the query resume off the UI thread, so adding to
                // Items is posted back to the main thread.
                var users = await Database.GetUsersInCompanyAsync(Volume.ListingId).ConfigureAwait(false);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    foreach (var user in users.OrderBy(u => u.FullNameLF()))
                    {
                        if (user is IUserWithVolumes<UserVolume> uv)
                        {
                            var uw = new UserWrapper<UserVolume>(uv);
                            // A user is preselected when any of their volumes matches this
                            // editor's volume.
                            if (uv.Volumes.FirstOrDefault(v => v.Volume == Volume.Volume) != null)
                            {
                                uw.IsSelected = true;
                            }
                            Items.Add(uw);
                        }
                        else
                        {
                            // Every user must implement IUserWithVolumes<UserVolume>; the first
                            // one that does not stops the loop.
                            throw new NotSupportedException("Users must be of type IUserWithVolumes<V>");
                        }
                    }
                    // Runs once, after all the users have been added.
                    CheckUserCount();
                });
            }
            // Set as soon as the work is posted, before the main thread has added the users.
            IsInitialized = true;
        }
    }
}
