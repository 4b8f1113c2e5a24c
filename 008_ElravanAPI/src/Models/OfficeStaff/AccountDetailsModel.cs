/*
 * A view model that loads a company listing and its users and volumes from an office-staff HTTP
 * API, lets the user pick a volume and choose users for it, then sends the listing's address and
 * the chosen users back to provision the account. The constructor builds the API client from the
 * endpoint and wires AddUserCommand. Activated must run first: it fills Item, Users and Volumes
 * and preselects the most recent volume. Through the SelectedVolume setter, that selection builds
 * VolumeEditor. SaveItem then reads Item and VolumeEditor to form the provision request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using DorvaLix.CMS.API;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;

using System.Threading.Tasks;
using System.Net.Http;
using Elravan.API.ServiceLayer;
using Elravan.API.Generic;
using Elravan.API.Security;

namespace Elravan.API.Models.OfficeStaff
{
    /// <summary>
    /// The base is given a null item, so Item stays null until Activated gets an OK response.
    /// </summary>
    public class AccountDetailsModel : ViewModelItem<Elravan.API.Generic.Directory>
    {
        public AccountDetailsModel(Guid listingId, Guid editingUserId, PlatformCodes platformCode, ICommandCreator creator
            , IMessageDisplay messageDisplay, Uri apiEndpoint, HttpClient client = null) : base(null, creator)
        {
            this.ListingId = listingId;
            this.EditingUserId = editingUserId;
            this.PlatformCode = platformCode;
            CommandCreator = creator;
            this.MessageDisplay = messageDisplay;
            // apiEndpoint must be non-null because AbsoluteUri is read here. The optional
            // HttpClient is handed on to OfficeStaffHttpClient as given.
            Client = new OfficeStaffHttpClient(apiEndpoint.AbsoluteUri, client);
            IsConnected = true;
            NeedsConnectivity = true;
            NotConnectedMessage = Resources.AccountDetails_NotConnectedMessage;
            Title = Resources.AcountDetails_Title;
            MessageDisplay = messageDisplay;

            // The command only forwards to DoAddUser, so subclasses change what it does by
            // overriding that method.
            this.AddUserCommand = creator.CreateCommand(async () =>
            {
                await this.DoAddUser();
            });
        }

        public Guid ListingId { get; }

        public Guid EditingUserId { get; }

        protected PlatformCodes PlatformCode { get; }

        protected ICommandCreator CommandCreator { get; }

        protected IMessageDisplay MessageDisplay { get; }

        protected OfficeStaffHttpClient Client { get; }

        private string _notConnectedMessage;
        public string NotConnectedMessage { get { return _notConnectedMessage; } set { this.SetProperty(ref _notConnectedMessage, value); } }

        public ObservableCollectionExtended<DirectoryVolume> Volumes { get; } = new ObservableCollectionExtended<DirectoryVolume>();

        public ObservableCollectionExtended<GenericUser> Users { get; protected set; } = new ObservableCollectionExtended<GenericUser>();

        private DirectoryVolume _selectedVolume;
        [Display(Name ="Select a Volume")]
        [Picker(false, "Title", ErrorMessage = "Please select a volume")]
        public DirectoryVolume SelectedVolume
        {
            get { return this._selectedVolume; }
            set
            {
                // Compares the wrapped Volume rather than the wrapper, so assigning a different
                // DirectoryVolume that holds an equal Volume does not rebuild the editor. Going
                // from null to null counts as no change too.
                var oldValue = this._selectedVolume?.Volume;
                this.SetProperty(ref this._selectedVolume, value);
                if (!Equals(oldValue, this._selectedVolume?.Volume))
                {
                    this.OnVolumeChanged();
                }
            }
        }

        public VolumeEditorModel<UserVolume> VolumeEditor { get; protected set; }

        public override async Task Activated(object sender = null)
        {
            // IsActivated is set only on the OK path, so after a failed load a later call tries
            // again.
            if (this.IsActivated)
                return;
            
            try
            {
                this.IsBusy = true;
                var request = new AccountDetailsRequest { ListingId = this.ListingId, UserId = this.EditingUserId, PlatformCode = this.PlatformCode };
                var response = await this.Client.AccountDetails_Initialize(request);
                // Non-OK codes record an error and return early, leaving IsBusy as set above. The
                // default branch covers every code other than the three named ones.
                switch (response.ResponseCode)
                {
                    case ApiResonseCode.Error:
                        this.SetError(response.Error, false);
                        return;
                    case ApiResonseCode.AuthFailure:
                        this.ErrorMessage = Resources.StaffApi_AuthFailure;
                        return;
                    default:
                        this.ErrorMessage = response.Message;
                        return;
                    case ApiResonseCode.OK:
                        this.Item = response.Listing;
                        // Volumes is cleared before it is filled, while Users is appended to
                        // whatever it already holds.
                        this.Users.AddRange(response.UsersInCompany);
                        this.Volumes.Clear();
                        foreach (var volume in response.VolumesInCompany)
                        {
                            this.Volumes.Add(volume);
                        }
                        // If no volume has IsMostRecent set, SelectedVolume becomes null. When it
                        // was already null, OnVolumeChanged does not run and VolumeEditor stays
                        // null.
                        this.SelectedVolume = this.Volumes.FirstOrDefault(v => v.IsMostRecent);
                        this.IsActivated = true;
                        this.IsBusy = false;
                        break;
                }

            }
            catch (Exception ex)
            {
                this.SetError(ex, false);
            }

            await Task.FromResult<object>(null);
        }

        protected virtual void OnVolumeChanged()
        {
            // A new editor is made on every volume change, so user choices made in the previous
            // editor are not carried over. A null SelectedVolume is passed straight to the editor.
            this.VolumeEditor = new VolumeEditorModel<UserVolume>(this.SelectedVolume, null, this.CommandCreator);
            this.OnPropertyChanged("VolumeEditor");
            // The copy is typed by the editor's user interface. This compiles only because
            // GenericUser implements IUserWithVolumes<UserVolume>.
            var tempUserList = new List<Data.User.IUserWithVolumes<UserVolume>>(this.Users);
            this.VolumeEditor.SetUsers(tempUserList);

            // Raised after the editor has its users, so handlers see the new, populated editor.
            this.VolumeChanged?.Invoke(this, this.SelectedVolume);
        }

        public event EventHandler<DirectoryVolume> VolumeChanged;

        public System.Windows.Input.ICommand AddUserCommand { get; }

        /// <summary>
        /// By default this does nothing and completes at once; subclasses override it to add a
        /// user.
        /// </summary>
        protected virtual async Task DoAddUser()
        {
            await Task.FromResult<object>(null);
        }

        protected override async Task SaveItem()
        {
            try
            {
                this.IsBusy = true;
                this.BusyMessage = "Provisioning Account...";
                // Reading Item needs a prior successful Activated. With a null Item, the resulting
                // NullReferenceException is caught below and passed to SetError.
                var request = new AccountDetailsProvisionRequest
                {
                    ListingId        = this.ListingId,
                    UserId           = this.EditingUserId,
                    PlatformCode     = this.PlatformCode,
                    CompanyName      = this.Item.CardName,
                    Address1         = this.Item.Address1,
                    Address2         = this.Item.Address2,
                    CityName         = this.Item.CityName,
                    StateName        = this.Item.StateName,
                    PostalCode       = this.Item.PostalCode,
                    County           = this.Item.County,
                    CountryName      = this.Item.CountryName
                };

                // Volume and users are sent only when an editor exists. Cast<GenericUser> throws
                // InvalidCastException if a selected user is of another type, and the catch below
                // handles it.
                if (this.VolumeEditor != null)
                {
                    request.Volume = this.VolumeEditor.Volume.Volume;
                    request.UsersToInclude.AddRange(this.VolumeEditor.SelectedUsers.Cast<GenericUser>());
                }

                var resp = await this.Client.AccountDetails_Save(request);
                switch (resp.ResponseCode)
                {
                    case ApiResonseCode.OK:
                        // Only this path reaches the lines after the switch that clear the busy
                        // state.
                        await this.MessageDisplay.DisplayMessage("Information Saved", "Save", "Ok");
                        break;
                    case ApiResonseCode.Error:
                        // Prefers the detailed error object and falls back to the plain message
                        // when it is absent.
                        if (resp.Error != null)
                        {
                            this.SetError(resp.Error, false);
                            return;
                        }
                        this.ErrorMessage = resp.Message;
                        return;
                    case ApiResonseCode.AuthFailure:
                        this.ErrorMessage = Resources.StaffApi_AuthFailure;
                        return;
                    default:
                        this.ErrorMessage = resp.Message;
                        return;
                }
                this.BusyMessage = null;
                this.IsBusy = false;

            }
            catch (Exception ex)
            {
                this.SetError(ex, true);
            }

        }

    }
}
