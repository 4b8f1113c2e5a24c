/*
 * An abstract view model for a firm screen that loads the firm's card, checks whether the firm
 * holds the manager's current volume, and builds a volume editor in which users can be switched
 * onto or off that volume. The constructor wires commands to handlers, and Activated does the
 * loading once. With a firm id override, it requires agent-or-higher rights, turns on agent mode
 * and replaces Manager with the one from CreateManagerForAgentUsingServerAsync; otherwise editing
 * follows IsCompanyAdmin. Subclasses supply that manager, the agent volume and the profile, email,
 * phone and add-user handlers. Toggling a user saves that user at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Exceptions;
using Elravan.API.Models.OfficeStaff;

namespace Elravan.API.Models.Account
{
	public abstract class MyFirmModel<V> : ViewModelItem<ICard>
		where V : IUserVolume, new()
	{
		VolumeEditorModel<V> _volumeModel;
		bool _canEdit, _isAgent;

		protected readonly ICommandCreator _commandCreator;

		protected MyFirmModel (IUserWithVolumes<V> user, IDatabaseManager manager, ICommandCreator creator, IMessageDisplay display, Guid? firmIdOverride = null)
			: base (null, creator)
		{
			Title = Resources.MyFirm_Title;
			_commandCreator = creator;
			MessageDisplay = display;

			User = user;
			Manager = manager;
			FirmIdOverride = firmIdOverride;

			ViewProfileCommand = creator.CreateCommand (async () =>
				await ViewProfileCommandHandler());

			// Email and phone commands can run only for a user with a non-blank address or work
			// phone; a null user also disables them.
			EmailCommand = creator.CreateCommand<IUserBase> (async u =>
				await EmailCommandHandler(u), u => !String.IsNullOrWhiteSpace (u?.Email));

			PhoneCommand = creator.CreateCommand<IUserBase> (async u =>
				await PhoneCommandHandler(u), u => !String.IsNullOrWhiteSpace (u?.WorkPhone));

			AddUserCommand = creator.CreateCommand (
				async () => await AddUserCommandHandler());

			EditUserCommand = creator.CreateCommand<UserWrapper<V>> (
				async u => await EditUserHandler(u));

			DeleteUserCommand = creator.CreateCommand<UserWrapper<V>> (
				async u => await DeleteUserCommandHandler(u));

			GrantAccessToVolumeCommand = creator.CreateCommand (
				async () => await GrantAccessToVolumeCommandHandler());
		}

		public IMessageDisplay MessageDisplay {get;}

		public IUserWithVolumes<V> User { get; }
		public IDatabaseManager Manager { get; private set; }

		public VolumeEditorModel<V> VolumeModel
		{
			get { return _volumeModel; }
			set { SetProperty (ref _volumeModel, value); }
		}

		public bool CanEdit
		{
			get { return _canEdit; }
			set { SetProperty (ref _canEdit, value); }
		}

		public bool IsAgent
		{
			get { return _isAgent; }
			protected set { SetProperty (ref _isAgent, value); }
		}

		bool _hasAccessToCurrentVolume = true;
		public bool HasAccessToCurrentVolume
		{
			get { return _hasAccessToCurrentVolume; }
			set { SetProperty (ref _hasAccessToCurrentVolume, value); }
		}

		public Guid? FirmIdOverride { get; }

		string _grantAccessToVolumeMessage;
		public string GrantAccessToVolumeMessage
		{
			get { return _grantAccessToVolumeMessage; }
			set { SetProperty (ref _grantAccessToVolumeMessage, value); }
		}

		public ICommand EditUserCommand { get; }

		public override async Task Activated (object sender = null)
		{
			// IsActivated is set only at the end, so a failed activation, or one that stops
			// because the firm lacks the volume, runs again on the next call.
			if (IsActivated)
				return;

			try {
				if (User != null) {
					if (FirmIdOverride != null) {
						// The rights check uses the original Manager, before it is replaced just
						// below.
						if (Manager.UserType == null || !Manager.UserType.IsAgentOrHigher ())
							throw new Exception ("Firm setup is not accessible.");
						IsAgent = true;
						CanEdit = true;

						Manager = await CreateManagerForAgentUsingServerAsync();

					} else {
						CanEdit = ((IUserBase)User).IsCompanyAdmin ();
					}
				}

				if (Manager != null) {
					// Precedence is override, then the user's firm, then Guid.Empty. For example,
					// no override and a null User gives Guid.Empty, which throws
					// UserFirmNotSetException and is reported by SetError.
					var firmId = FirmIdOverride ?? User?.FirmGuid ?? Guid.Empty;

					if (firmId == Guid.Empty)
						throw new UserFirmNotSetException ();

					Item = await Manager.GetCardAsync (firmId).ConfigureAwait (false);
					if (Item == null)
						throw new UserFirmNotSetException ();

					// first lets check if the firm has access to the current volume
					var volume = (await Manager.Core.GetVolumesForDirectoryAsync (Item.RowId).ConfigureAwait(false))[Manager.CurrentVolumeLetter];

					// This reflects the lookup before any agent volume is made, so an agent sees
					// false until GrantAccessToVolumeCommand saves the volume.
					HasAccessToCurrentVolume = volume != null;

					bool wasVolumeCreated = false;

					// Agents get a new volume when the firm has none. Non-agents without the
					// volume get an error message and no editor.
					if (IsAgent) {
						if (volume == null) {
							volume = CreateVolumeForAgent ();
							wasVolumeCreated = true;
						}

						GrantAccessToVolumeMessage = Strings.Agent_GrantAccessToVolumeMessage (Manager.CurrentVolumeLetter);
					}
					else {
						if (!HasAccessToCurrentVolume) {
							ErrorMessage = Strings.FirmDoesNotHaveVolumeMessage(Manager.CurrentVolumeLetter);
							return;
						}
					}

					// An override of CreateVolumeEditorModel must set VolumeModel; a null one
					// throws below and ends up in SetError.
					CreateVolumeEditorModel (volume);

					if (VolumeModel == null)
						throw new ArgumentException ("CreateVolumeModel needs to set VolumeModel to a valid object.", nameof (VolumeModel));
					await InitializeVolumeEditorModel ();

					// For a volume created here, the editor suggests users straight after
					// initialization.
					if (wasVolumeCreated)
						VolumeModel.SuggestUsersCommand.Execute (null);
				}
				IsActivated = true;
			} catch (Exception e) {
				SetError (e, false);
			}
		}

		protected virtual void CreateVolumeEditorModel (IVolumeAndQuantity volume)
		{
			VolumeModel = new VolumeEditorModel<V> ((IDirectoryVolume)volume, Manager.Core, _commandCreator);
		}

		async Task InitializeVolumeEditorModel ()
		{
			VolumeModel.UserAddedRemoved += VolumeModel_UserAddedRemoved;

			await VolumeModel.InitializeAsync ().ConfigureAwait (false);

			// Users who already hold an entry for the editor's volume start out selected.
			foreach (var u in VolumeModel.Items) {
				var user = u.User;
				if (user != null && user.Volumes.FirstOrDefault (v => v.Volume == VolumeModel.Volume.Volume) != null)
					u.IsSelected = true;
			}
		}

		protected abstract Task<IDatabaseManager> CreateManagerForAgentUsingServerAsync ();
		protected abstract IVolumeAndQuantity CreateVolumeForAgent ();

		protected virtual async void VolumeModel_UserAddedRemoved (object sender, UserAddedRemovedEventArgs e)
		{
			try {
				var user = e.User as IUserWithVolumes<V>;
				if (user == null)
					return;

				var volume = user.Volumes.FirstOrDefault (v => v.Volume == VolumeModel.Volume.Volume);

				// A selection for a user who already has the entry saves nothing, and a
				// deselection with no entry also does nothing.
				if (e.IsSelected) {
					// The volume's users are a purchase limit: a switch past it is refused and turned
					// back off, so nothing is saved.
					if (!VolumeModel.IsValid (out var results)) {
						SetError (results);
						((UserWrapper<V>)sender).IsSelected = false;
						return;
					}
					if (volume == null) {
						// The new entry takes its quantity from the editor and records the
						// manager's user as creator.
						var vol = new V {
							UserId = user.RowId,
							Volume = VolumeModel.Volume.Volume,
							Quantity = VolumeModel.Quantity,
							CreateDate = DateTimeOffset.Now,
							CreateUserId = Manager.UserId
						};
						user.Volumes.Add (vol);
						await Manager.Core.SaveUserAsync (e.User, true);
					}
				} else if (volume != null) {
					user.Volumes.Remove (volume);
					await Manager.Core.SaveUserAsync (e.User, true);
				}
			} catch (Exception x) {
				// The handler is async void, so exceptions are caught here because none can reach
				// the caller.
				SetError (x, false);
			}
		}

		public ICommand AddUserCommand { get; }

		protected abstract Task AddUserCommandHandler ();

		protected virtual async Task EditUserHandler (UserWrapper<V> user)
		{
			// By default, editing does nothing.
			await Task.CompletedTask;
		}

		public ICommand DeleteUserCommand { get; }
		protected virtual async Task DeleteUserCommandHandler (UserWrapper<V> user)
		{
			// A null answer from the alert counts as "No".
			if (!(await MessageDisplay.DisplayAlert ($"Are you sure you want to remove {user.User.FullName()} from your firm?", "Remove User", "Yes", "No")).GetValueOrDefault ())
				return;

			// The user is found in the editor's items by RowId, then marked deleted and saved
			// instead of being erased here.
			var u = VolumeModel.Items.FirstOrDefault (w => w.User.RowId == user.User.RowId);
			if (u != null) {
				u.User.SetDeleted ();
				await Manager.Core.SaveUserAsync (u.User, true);
			}
			VolumeModel.Items.Remove (u);
		}

		#region ICommands
		public ICommand ViewProfileCommand { get; }
		protected abstract Task ViewProfileCommandHandler ();

		public ICommand EmailCommand { get; }
		protected abstract Task EmailCommandHandler (IUserBase user);

		public ICommand PhoneCommand { get; }
		protected abstract Task PhoneCommandHandler (IUserBase user);

		public ICommand GrantAccessToVolumeCommand { get; }

		protected virtual async Task GrantAccessToVolumeCommandHandler ()
		{
			// Only agents can grant access; for anyone else the command does nothing.
			if (!IsAgent)
				return;

			try {
				// The volume is saved first and the editor reloaded; access is marked granted only
				// if both steps succeed.
				await VolumeModel.Save ();
				await VolumeModel.InitializeAsync();
				HasAccessToCurrentVolume = true;
			} catch (Exception e) {
				SetError (e, false);
			}
		}
		#endregion
	}
}
