/*
 * Supplies e-books to a user of one company listing through an office staff API, as a bindable
 * view model with commands. Activated loads the company's volumes and users, adds a placeholder
 * row and an add-new row, and selects the placeholder. Every change of SelectedUser runs
 * ChangeUser, which refills the editable fields and volume checks from the chosen row. DoSave
 * drives TrySave, which validates, builds the save request from those fields, and on an OK
 * response stores NewUserId and sets NeedsVerification, enabling VerifyCommand. Verify then sends
 * the entered password with NewUserId. IsActivated, IsInVerify and IsInSave record which step is
 * pending so RetryCommand and DoRetry can repeat it.
 */
using DorvaLix.CMS.API;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;
using Elravan.API;
using Elravan.API.Data.User;
using Elravan.API.Generic;
using Elravan.API.Security;
using Elravan.API.ServiceLayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elravan.API.Models.OfficeStaff
{
  /// <summary>
  /// Holds the form state for one listing and user; the three API calls each build a new
  /// OfficeStaffHttpClient from ApiEndpoint and Client.
  /// </summary>
  public class SupplyEBookModel
    : ViewModelBase, IViewModelItem
  {
    /// <summary>
    /// Client is not set here; whatever it holds when a call runs is passed to each
    /// OfficeStaffHttpClient, and ApiEndpoint must be non-null by then because AbsoluteUri is read
    /// from it.
    /// </summary>
    public SupplyEBookModel(Guid listingId, Guid userId, PlatformCodes platformCode, Uri apiEndpoint,
      ICommandCreator commandCreator, IMessageDisplay messageDisplay)
    {
      this.ListingId = listingId;
      this.UserId = userId;
      this.PlatformCode = platformCode;
      this.ApiEndpoint = apiEndpoint;
      // A fresh id per screen marks the add-new entry; sent as EBookUserId when it is chosen.
      this.AddUserId = Guid.NewGuid();
      this.MessageDisplay = messageDisplay;
      
      // IsConnected starts true so the first Activated call is not skipped by its connection
      // check.
      this.IsConnected = true;
      this.NeedsConnectivity = true;

      this.Title = Resources.Supply_Title;
      this.NotConnectedMessage = Resources.Supply_NotConnectedMessage;

      // Value is what is sent as NumberOfBooks. ChangeUser resets the choice with First(q =>
      // q.Value == 1), so an item with Value 1 must stay in this list or that call throws.
      this.BookQuantity = new ObservableCollection<BookQuantityItem>(new BookQuantityItem[]
        {
          new BookQuantityItem()
          { Name = "1 e-Book (2 users)", Value = 1 },
          new BookQuantityItem()
          { Name = "2 e-Books (4 users)", Value = 2},
          new BookQuantityItem()
          { Name = "3 e-Books (6 users)", Value = 3 }
        });
      this.Volumes = new ObservableCollection<DirectoryVolume>();
      // ChangeUser picks an item whose Value equals the selected user's admin flag using First,
      // which throws if no item matches that boolean.
      this.IsCompanyAdminChoices = new BooleanCollection("Yes - User Is Company Admin", "No")
      { SelectedValue = false };

      // Retry is enabled while activation has not completed or while a verify or save is still
      // marked in progress; DoRetry chooses among those same three cases.
      this.RetryCommand = commandCreator.CreateCommand(async () => await this.DoRetry(),
        () => { return !this.IsActivated || this.IsInVerify || this.IsInSave; });
      // Verify is enabled only after a save has returned OK, because only TrySave sets
      // NeedsVerification.
      this.VerifyCommand = commandCreator.CreateCommand(async () => await this.Verify(),
        () => { return this.NeedsVerification; });

      this.SaveCommand = commandCreator.CreateCommand(async () => await this.DoSave());
      this.CancelCommand = commandCreator.CreateCommand(async () => await this.DoCancel());
    }


    /// <summary>
    /// False for a null selection and for the placeholder row, whose RowId is Guid.Empty.
    /// </summary>
    public bool HasItem
    {
      get { return this.IsUserSelected; }
    }

    private bool _isModified;
    public bool IsModified
    {
      get { return this._isModified; }
      set { this.SetProperty(ref this._isModified, value); }
    }

    private bool _isModal;
    public bool IsModal
    {
      get { return this._isModal; }
      set { this.SetProperty(ref this._isModal, value); }
    }

    private bool _isInVerify;
    public bool IsInVerify
    {
      get { return this._isInVerify; }
      set { this.SetProperty(ref this._isInVerify, value); }
    }

    private bool _isInSave;
    public bool IsInSave
    {
      get { return this._isInSave; }
      set { this.SetProperty(ref this._isInSave, value); }
    }

    public Guid ListingId { get; }
    public Guid UserId { get; }
    /// <summary>
    /// Compared with the selected row's RowId in ChangeUser to detect the add-new row.
    /// </summary>
    private Guid AddUserId { get; }
    public Uri ApiEndpoint { get; set; }
    public PlatformCodes PlatformCode { get; set; }

    public HttpClient Client { get; set; }


    private string _companyName;
    public string CompanyName
    {
      get { return this._companyName; }
      set { this.SetProperty(ref this._companyName, value); }
    }

    private string _address;
    public string Address
    {
      get { return this._address; }
      set { this.SetProperty(ref this._address, value); }
    }



    private bool _isUserSelected;
    public bool IsUserSelected
    {
      get { return this._isUserSelected; }
      set { this.SetProperty(ref this._isUserSelected, value); }
    }

    private bool _isNewUserSelected;
    public bool IsNewUserSelected
    {
      get { return this._isNewUserSelected; }
      set { this.SetProperty(ref this._isNewUserSelected, value); }
    }


    private IUserBase _selectedUser;
    [Display(Name = "Select a User",
      Prompt = "Select an existing user or choose to add a new one")]
    [Picker(true, "Email", "RowId",
      ErrorMessage = "Please select a user")]
    public IUserBase SelectedUser
    {
      get { return this._selectedUser; }
      set
      {
        // The value is stored before ChangeUser runs, because ChangeUser reads the backing field.
        // Any reselection overwrites email, names, book count, admin choice and volume checks,
        // discarding edits made on the form.
        this.SetProperty(ref this._selectedUser, value);
        this.ChangeUser();
      }
    }


    private string _email;
    [Display(Name = "User's Email Address",
      Prompt = "Enter the email address the user will log into the website with.")]
    [EmailAddress]
    [StringLength(255, MinimumLength = 1, ErrorMessage = "Please enter an email address no longer that 255 characters")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "User's email address is required.")]
    public string Email
    {
      get { return this._email; }
      set { this.SetProperty(ref this._email, value); }
    }


    private string _firstName;
    [Display(Name = "User's First Name",
      Prompt = "Enter the user's first name.")]
    [StringLength(100, MinimumLength = 1, ErrorMessage = "Please enter a first name no longer than 100 characters")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "User's first name is required.")]
    public string FirstName
    {
      get { return this._firstName; }
      set { this.SetProperty(ref this._firstName, value); }
    }


    private string _lastName;
    [Display(Name = "User's Last Name",
      Prompt = "Enter the user's last name.")]
    [StringLength(150, MinimumLength = 1, ErrorMessage = "Please enter last name no longer that 150 characters")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "User's last name is required.")]
    public string LastName
    {
      get { return this._lastName; }
      set { this.SetProperty(ref this._lastName, value); }
    }

    /// <summary>
    /// BookQuantityItem is a struct, so this holds a copy; until ChangeUser first runs it is the
    /// default, with Value 0 and a null Name.
    /// </summary>
    private BookQuantityItem _numberOfBooks;
    [Display(Name = "Number of e-RED BOOKs",
      Prompt = "Select the number of e-RED BOOKS to give this firm.")]
    [Picker(true, "Name", "Value")]
    public BookQuantityItem NumberOfBooks
    {
      get { return this._numberOfBooks; }
      set { this.SetProperty(ref this._numberOfBooks, value); }
    }


    private NameValueItem _isCompanyAdmin;
    [Display(Name = "Company Admin",
      Prompt = "Choose whether this user will be the administrator for the company.")]
    [Picker(true, "Name", "Value")]
    public NameValueItem IsCompanyAdmin
    {
      get { return this._isCompanyAdmin; }
      set { this.SetProperty(ref this._isCompanyAdmin, value); }
    }


    /// <summary>
    /// Set only from a successful save response and sent by Verify, so Verify depends on a prior OK
    /// save.
    /// </summary>
    private Guid _newUserId;
    public Guid NewUserId
    {
      get { return this._newUserId; }
      protected set { this.SetProperty(ref this._newUserId, value); }
    }

    private bool _needsVerification;
    public bool NeedsVerification
    {
      get { return this._needsVerification; }
      set { this.SetProperty(ref this._needsVerification, value); }
    }

    /// <summary>
    /// The page binds this entry; Verify validates it and reads SecurePassword from it.
    /// </summary>
    public PasswordEntry Password { get; } = new PasswordEntry();

    private SecureString _newPassword;
    public SecureString NewPassword
    {
      get { return this._newPassword; }
      set { this.SetProperty(ref this._newPassword, value); }
    }

    public IMessageDisplay MessageDisplay { get; }
    private string _notConnectedMessage;
    public string NotConnectedMessage
    {
      get { return this._notConnectedMessage; }
      set { this.SetProperty(ref this._notConnectedMessage, value); }
    }

    public ObservableCollection<BookQuantityItem> BookQuantity { get; }

    [Display(Name = "Volume(s)",
      Prompt = "Select the volume(s) you want to give this user. UN-check those you want to remove.")]
    [MultiSelect(true, "Volume", "IsSelected",
      ErrorMessage = "Please select at least one volume.")]
    public ObservableCollection<DirectoryVolume> Volumes { get; }
    /// <summary>
    /// Filled by Activated in the order placeholder, existing users sorted by email, then the
    /// add-new row.
    /// </summary>
    public ObservableCollection<IUserBase> Users { get; } = new ObservableCollection<IUserBase>();

    public BooleanCollection IsCompanyAdminChoices { get; }


    public ICommand RetryCommand { get; }
    public ICommand VerifyCommand { get; }
    public ICommand SaveCommand { get; }
    public ICommand CancelCommand { get; }


    /// <summary>
    /// Runs at most once successfully: it returns immediately when already activated or offline.
    /// IsActivated is set only on an OK response, so after an error or exception RetryCommand stays
    /// enabled and DoRetry calls this again.
    /// </summary>
    public async override Task Activated(object sender = null)
    {
      if (this.IsActivated || !this.IsConnected) return;
      try
      {
        this.BusyMessage = Resources.Supply_Intializing;
        this.IsBusy = true;
        this.ErrorMessage = null;

        // An empty listing id stops here before any request is built.
        if (this.ListingId == Guid.Empty)
        {
          this.ErrorMessage = "This process was not started correctly. Please use the back button and try again.";
          return;
        }

        SupplyEBookRequest request = new SupplyEBookRequest()
        {
          UserId = this.UserId,
          ListingId = this.ListingId,
          PlatformCode = this.PlatformCode,
          Version = ApiVersions.March_2020
        };
        OfficeStaffHttpClient client = new OfficeStaffHttpClient(this.ApiEndpoint.AbsoluteUri, this.Client);
        SupplyEBookResponse response = await client.SupplyEBook_Initialize(request);

        switch (response.ResponseCode)
        {
          case ApiResonseCode.Error:
            this.SetError(response.Error, false);
            break;
          case ApiResonseCode.AuthFailure:
            this.ErrorMessage = Resources.StaffApi_AuthFailure;
            break;
          case ApiResonseCode.OK:
            this.Volumes.Clear();
            foreach (DirectoryVolume v in response.VolumesInCompany)
            {
              this.Volumes.Add(v);
            }

            bool hasAdmin = false;
            // The placeholder's Guid.Empty RowId is what ChangeUser treats as "no user chosen".
            this.Users.Add(new GenericUser() { RowId = Guid.Empty, Email = "(select user)" });
            // hasAdmin becomes true if any existing user reports being company admin.
            foreach (GenericUser u in response.UsersInCompany.OrderBy(uic => uic.Email))
            {
              this.Users.Add(u);
              if (u.IsCompanyAdmin() == true) 
                hasAdmin = true;
            }
            
            GenericUser addUser = new GenericUser() { RowId = this.AddUserId, Email = "NONE OF THESE - ADD SOMEONE NEW" };
            // The add-new row is flagged admin only when no existing user is, so ChangeUser
            // presets IsCompanyAdmin to Yes for a new user of a company with no admin and to No
            // otherwise.
            addUser.IsCompanyAdmin(!hasAdmin);
            this.Users.Add(addUser);
            
            // Selecting the placeholder runs ChangeUser, so IsUserSelected and HasItem start
            // false.
            this.SelectedUser = this.Users[0];

            this.CompanyName = response.Listing.CardName;
            this.Address = response.Listing.AddressFull;

            this.IsBusy = false;
            this.IsActivated = true;
            await Task.CompletedTask;
            break;
          default:
            this.ErrorMessage = response.Message;
            break;
        }
      }
      catch (Exception ex)
      {
        this.SetError(ex, true);
      }
    }

    /// <summary>
    /// Order matters: an unfinished activation is retried before any verify or save, and a pending
    /// verify before a pending save.
    /// </summary>
    protected virtual async Task DoRetry()
    {
      if (!this.IsActivated) await this.Activated(this);
      else if (this.IsInVerify) await this.Verify();
      else if (this.IsInSave) await this.DoSave();
    }

    /// <summary>
    /// Derives the form from the selected row. Example: choosing the add-new row gives a RowId
    /// equal to AddUserId, so IsUserSelected and IsNewUserSelected are true, email and names become
    /// null, and every volume is unchecked. Choosing an existing user copies its email and names
    /// and checks each volume it already has.
    /// </summary>
    protected virtual void ChangeUser()
    {
      // IsUserSelected
      var isSelected = (this._selectedUser != null && this._selectedUser.RowId != Guid.Empty);
      this.IsUserSelected = isSelected;

      // IsNewUserSelected
      var isNewSelected = (this.IsUserSelected && this.AddUserId == _selectedUser?.RowId);
      this.IsNewUserSelected = isNewSelected;

      // Email
      this.Email = this.IsNewUserSelected ? null : this._selectedUser?.Email;

      // FirstName
      this.FirstName = this.IsNewUserSelected ? null : this._selectedUser?.FirstName;

      // LastName
      this.LastName = this.IsNewUserSelected ? null : this._selectedUser?.LastName;

      // NumberOfBooks
      this.NumberOfBooks = this.BookQuantity.First(q => q.Value == 1);

      // IsCompanyAdmin
      this.IsCompanyAdmin = this.IsCompanyAdminChoices.First(i => i.Value == (this._selectedUser?.IsCompanyAdmin() ?? false));

      // Volumes 
      List<UserVolume> volumes = (List<UserVolume>)this.SelectedUser?.GetType().GetProperty("Volumes")?.GetValue(this.SelectedUser);
      // The user's volumes are read by reflection from a property named Volumes on the row's
      // runtime type. If the property is absent the list is null and every box stays unchecked; a
      // property of another type makes the cast throw.
      foreach (DirectoryVolume v in this.Volumes)
      {
        v.IsSelected = false;
        if (!this.IsNewUserSelected)
        {
          var uv = volumes?.FirstOrDefault(vol => vol.Volume == v.Volume);
          if (uv != null) v.IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Returns true only when the API reports OK. A non-OK response clears IsInVerify so a retry
    /// does not re-run this step, while an exception leaves IsInVerify set and marks CanRetry, so
    /// RetryCommand repeats Verify.
    /// </summary>
    protected virtual async Task<bool> Verify()
    {
      try
      {
        this.BusyMessage = Resources.Supply_Verifying;
        this.IsBusy = true;
        this.IsInVerify = true;

        // A validation failure leaves the page as it was, so the password can be entered again.
        if (!this.Password.IsValid(out List<ValidationResult> validation))
        {
          this.IsBusy = false;
          this.IsInVerify = false;
          if (this.MessageDisplay != null)
            await this.MessageDisplay.DisplayAlert("Invalid Entry",
              "Please correct the following:" + Environment.NewLine +
              ValidationHelpers.ResultsAsString(validation),
              "OK", "No");

          return false;
        }

        // When offline the method returns after setting the message, without clearing IsBusy or
        // IsInVerify.
        if (!this.IsConnected)
        {
          this.ErrorMessage = Resources.Supply_NotConnectedMessage;
          return false;
        }

        // The page binds Password.Password; NewPassword is what is sent.
        this.NewPassword = this.Password.SecurePassword;

        // NetworkCredential is used to read the SecureString back as a plain string for the
        // request's Password field.
        NetworkCredential nw = new NetworkCredential(string.Empty, this.NewPassword);

        SupplyEBookVerifyRequest request = new SupplyEBookVerifyRequest()
        {
          PlatformCode = this.PlatformCode,
          UserId = this.UserId,
          NewUserId = this.NewUserId,
          Password = nw.Password
        };
        OfficeStaffHttpClient client = new OfficeStaffHttpClient(this.ApiEndpoint.AbsoluteUri, this.Client);
        SupplyEBookVerifyResponse response = await client.SupplyEBook_Verify(request);

        if (response.ResponseCode == ApiResonseCode.OK)
        {
          if (this.MessageDisplay != null)
            await this.MessageDisplay.DisplayAlert("Verification Complete",
              "The e-BOOK / App has been successfully provisioned and the user now has immediate access.",
              "OK", "No");

          // Runs only after a confirmed verification; the base version does nothing.
          await this.ProvisionSucceeded();
          return true;
        }

        this.ErrorMessage = response.Message;
        if (response.Error != null) this.SetError(response.Error, false);
        this.IsInVerify = false;
      }
      catch (Exception exVerify)
      {
        this.CanRetry = true;
        this.SetError(exVerify, true);
      }

      return false;
    }

    /// <summary>
    /// Overridable hook called after verification succeeds, or after a save that needs no
    /// verification.
    /// </summary>
    protected virtual async Task ProvisionSucceeded()
    {
      await Task.CompletedTask;
    }

    /// <summary>
    /// Loops over TrySave only when the server reports the email belongs to another firm and the
    /// operator agrees to move the user; the repeat call skips that firm check. Every other result
    /// ends the loop after one pass.
    /// </summary>
    protected virtual async Task DoSave()
    {
      try
      {
        this.IsBusy = true;
        this.IsInSave = true;
        this.BusyMessage = Resources.Supply_Saving;

        // first check to see if the e-mail address is tied to a different company
        bool checkUserFirm = true;
        bool keepSaving = false;
        do
        {
          keepSaving = false;
          var results = await this.TrySave(checkUserFirm);

          switch (results)
          {
            case SupplyEBookResults.DifferentFirm:
              // different firms
              var moveUser = await this.MessageDisplay.DisplayAlert("Move User",
                this.ErrorMessage,
                "Yes", "No");

              // A null answer is treated the same as No: the save stops and nothing is moved.
              if (!(moveUser.GetValueOrDefault() == true))
              {
                this.IsBusy = false;
                return;
              }

              // The second TrySave call sends CheckFirmId false so the server proceeds despite the
              // other firm.
              checkUserFirm = false;
              keepSaving = true;
              break;

            case SupplyEBookResults.Error:
              await this.MessageDisplay.DisplayAlert("Notification",
                "The following error has occurred:" + Environment.NewLine +
                this.ErrorMessage,
                "OK", "No");
              // IsBusy is left set here. Retry is offered instead, and RetryCommand allows it while
              // IsInSave is still true.
              this.CanRetry = true;
              break;

            case SupplyEBookResults.InvalidData:
              await this.MessageDisplay.DisplayAlert("Invalid Information",
                "Please Correct the Following:" + Environment.NewLine + this.ErrorMessage,
                "OK", "No");
              this.IsBusy = false;
              break;

            // IsBusy is not cleared in this branch.
            case SupplyEBookResults.EmailNotSent:
              await this.MessageDisplay.DisplayAlert("Notification",
                "Changes to the user account were saved but the verification email count not be sent for the following reason:" +
                Environment.NewLine + this.ErrorMessage,
                "OK", "No");
              break;

            case SupplyEBookResults.OK:
              // In this class TrySave sets NeedsVerification on every OK response code, so after
              // such a save this check is false, the alert is skipped, and the user moves on to
              // VerifyCommand.
              if (!this.NeedsVerification)
              {
                await this.MessageDisplay.DisplayAlert("Complete",
                  "The e-BOOK / App has been successfully provisioned.",
                  "OK", "No");
                this.IsModified = false;
                await this.ProvisionSucceeded();
              }

              this.IsBusy = false;
              break;
          }
        } while (keepSaving);
      }
      catch (Exception ex)
      {
        this.SetError(ex, true);
      }
    }
    /// <summary>
    /// Validates the annotated fields first and returns InvalidData without any network call if
    /// they fail. Otherwise it sends the form and maps the response code to a result.
    /// </summary>
    protected virtual async Task<SupplyEBookResults> TrySave(bool checkFirmId)
    {
      this.ErrorMessage = null;

      if (!this.IsValid(out List<ValidationResult> validate))
      {
        this.SetError(validate);
        return SupplyEBookResults.InvalidData;
      }

      this.IsInSave = true;

      if (!this.IsConnected)
      {
        this.ErrorMessage = Resources.Supply_NotConnectedMessage;
        return SupplyEBookResults.Error;
      }

      // Only trailing whitespace is removed from the text fields; leading whitespace is sent as
      // entered.
      var mod_email = Email?.TrimEnd();

      // EBookUserId is the selected row's RowId, which equals AddUserId for the add-new row;
      // AddUserId is used only when no row is selected. NumberOfBooks.Value is 0 if ChangeUser
      // never ran.
      SupplyEBookSaveRequest request = new SupplyEBookSaveRequest()
      {
        UserId = this.UserId,
        PlatformCode = this.PlatformCode,
        ListingId = this.ListingId,
        EBookUserId = this.SelectedUser?.RowId ?? this.AddUserId,
        Email = mod_email,
        IsCompanyAdmin = this.IsCompanyAdmin?.Value ?? false,
        CheckFirmId = checkFirmId,
        FirstName = this.FirstName?.TrimEnd(),
        LastName = this.LastName?.TrimEnd(),
        CompanyName = this.CompanyName?.TrimEnd(),
        NumberOfBooks = this.NumberOfBooks.Value
      };

      // Every company volume is sent, with IsInUse taken from its check box, so an unchecked
      // volume is sent as not in use rather than left out.
      foreach (DirectoryVolume v in this.Volumes)
      {
        request.Volumes.Add(new UserVolume()
        {
          Volume = v.Volume,
          UserId = request.EBookUserId,
          Quantity = v.Quantity,
          IsInUse = v.IsSelected
        });
      }
      OfficeStaffHttpClient client = new OfficeStaffHttpClient(this.ApiEndpoint.AbsoluteUri, this.Client);
      SupplyEBookSaveResponse response = await client.SupplyEBook_Save(request);

      // Cleared only once a response arrives; if the call throws, IsInSave stays true and DoRetry
      // runs DoSave again.
      this.IsInSave = false;
      // OK and NoOp pass the server's Result through; Error maps to Error, and any other code is
      // reported as InvalidData with the server's message.
      switch (response.ResponseCode)
      {
        case ApiResonseCode.OK:
          this.NewUserId = response.NewUserId;
          this.NeedsVerification = true;
          return response.Result;

        case ApiResonseCode.NoOp:
          this.ErrorMessage = response.Message;
          return response.Result;

        case ApiResonseCode.Error:
          this.ErrorMessage = response.Message;
          return SupplyEBookResults.Error;

        default:
          this.ErrorMessage = response.Message;
          return SupplyEBookResults.InvalidData;
      }
    }

    /// <summary>
    /// Does nothing in the base class; subclasses override it to leave the page.
    /// </summary>
    protected virtual async Task DoCancel()
    {
      await Task.CompletedTask;
    }
  }

  /// <summary>
  /// One choice in the book-count picker: Name is the label shown and Value the count of e-books
  /// sent in the save request.
  /// </summary>
  public struct BookQuantityItem
  {
    public int Value { get; set; }
    public string Name { get; set; }
  }
}
