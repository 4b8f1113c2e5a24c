/*
 * Backs an account sign-up form in two stages: the e-mail is first checked against the member API,
 * and only a free address loads the professional roles the user then picks from. The full form is
 * then sent as a create-account request. Validate checks the attribute rules by property name. The
 * firm fields are required only when the user is not joining an existing firm, and an admin e-mail
 * is required when they are. Company fields are pre-filled from the directory listing given to the
 * constructor. A successful creation stores the returned user in Item and raises AccountCreated,
 * while API errors set ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Generic;
using Elravan.API.Security;
using Elravan.API.ServiceLayer;
using System.Net.Http;
using System.Windows.Input;
using DorvaLix.CMS.API;

namespace Elravan.API.Models.Account
{
    /// <summary>
    /// The generic item is the user that the create-account API returns; it is assigned only after
    /// a successful creation.
    /// </summary>
    public class CreateAccountViewModel : ViewModelItem<GenericUser>
    {
        private string _email;
        private string _firstName;
        private string _lastName;
        private string _phoneNumber;
        private string _jobTitle;
        private string _password;
        private string _passwordConfirm;
        private string _companyName;
        private string _streetAddress;
        private string _city;
        private string _state;
        private string _postalCode;
        private string _country;
        private UserType _userType;
        private string _adminEmail;
        /// <summary>
        /// Filled from a successful e-mail check that found the address free, and offered as the
        /// roles for UserType; it is empty until such a check has run.
        /// </summary>
        public ObservableCollectionExtended<IUserType> UserTypes { get; } = new ObservableCollectionExtended<IUserType>();
        private bool _isJoiningFirm;
        /// <summary>
        /// Starts true, so the address counts as unavailable until a check reports it free. It goes
        /// back to true when a new check starts or when the e-mail is cleared.
        /// </summary>
        private bool _isEmailInUse = true;

        /// <summary>
        /// Each command wraps an async handler so a view can bind to it. The two e-mail commands
        /// differ only in the flag passed, which a successful check stores in IsJoiningFirm. The
        /// optional HttpClient goes into MemberHttpClient together with the endpoint.
        /// </summary>
        public CreateAccountViewModel(IDatabaseManager manager, IUserBase requestingUser, IDirectory listing,  ICommandCreator creator, IMessageDisplay messageDisplay, string apiEndpoint, HttpClient client = null) : base(null, creator)
        {
            Manager = manager;
            Listing = listing;
            RequestingUser = requestingUser;
            Title = Resources.CreateAccount_Title;
            MessageDisplay = messageDisplay;
            NeedsConnectivity = true;
            IsConnected = true;
            Client = new MemberHttpClient(apiEndpoint, client);

            EmailExistsCommand = creator.CreateCommand(async () => await DoEmailExists(false));
            EmailExistsJoinExistingCompanyCommand = creator.CreateCommand(async () => await DoEmailExists(true));
            CreateAccountCommand = creator.CreateCommand(async () => await DoCreateAccount());

            // Without a listing the company fields stay null and must be typed in, unless the user
            // joins a firm, in which case Validate skips them.
            if (Listing != null)
            {
                //for now, grab the firm info from the directory listing
                CompanyName = Listing.CardName;
                StreetAddress = Listing.Address1;
                City = Listing.CityName;
                State = Listing.StateName;
                PostalCode = Listing.PostalCode;
                Country = Listing.CountryName;
            }
        }

        public IDirectory Listing { get; }
        protected MemberHttpClient Client { get; }

        protected IDatabaseManager Manager { get; }
        protected IMessageDisplay MessageDisplay { get; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Email address is required.")]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        [StringLength(256, MinimumLength = 3, ErrorMessage = "Please enter a valid email address")]
        [Display(Name = "Email Address", Prompt = "enter your email address")]
        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);
                // A blank address cannot have been checked, so it is treated as in use again; a
                // non-blank edit keeps whatever the last check set.
                if (string.IsNullOrWhiteSpace(_email))
                {
                    IsEmailInUse = true;
                }
            }
        }

        public bool IsEmailInUse
        {
            get { return _isEmailInUse; }
            set { SetProperty(ref _isEmailInUse, value); }
        }

        [Display(Name = "First Name", Prompt = "(enter your first name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your first name")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "First Name cannot exceed 100 characters")]
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }

        [Display(Name = "Last Name", Prompt = "(enter your last name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your last name")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "Last Name cannot exceed 100 characters")]
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }

        [Display(Name = "Phone Number", Prompt = "(enter your phone number)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your phone number")]
        [StringLength(30, ErrorMessage = "Phone cannot exceed 30 characters")]
        [DataType(DataType.PhoneNumber, ErrorMessage = "Enter your phone number")]
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { SetProperty(ref _phoneNumber, value); }
        }

        [Display(Name = "Job Title", Prompt = "(enter your job title)")]
        [StringLength(50, ErrorMessage = "Job title cannot exceed 50 characters")]
        public string JobTitle
        {
            get { return _jobTitle; }
            set { SetProperty(ref _jobTitle, value); }
        }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Password is required.")]
        [StringLength(50, MinimumLength = 4, ErrorMessage = "Enter a valid password at least 4 characters long")]
        [DataType(DataType.Password)]
        [Display(Name = "Enter Password", Prompt = "enter your password")]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        [Display(Name = "Confirm Password", Prompt = "(confirm your password)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please confirm your password")]
        [DataType(DataType.Password)]
        [Compare(nameof(Password), ErrorMessage = "Password don't match")]
        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set { SetProperty(ref _passwordConfirm, value); }
        }

        [Display(Name = "Company Name", Prompt = "(enter your firm's name)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's name")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "Company name cannot exceed 100 characters")]
        public string CompanyName
        {
            get { return _companyName; }
            set { SetProperty(ref _companyName, value); }
        }

        [Display(Name = "Street Address", Prompt = "(enter your firm's street address)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your company street address")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "Street address cannot exceed 100 characters")]
        public string StreetAddress
        {
            get { return _streetAddress; }
            set { SetProperty(ref _streetAddress, value); }
        }

        [Display(Name = "City", Prompt = "(enter your firm's city)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's city")]
        [StringLength(100, MinimumLength = 1, ErrorMessage = "City may not exceed 100 characters")]
        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value); }
        }

        [Display(Name = "State", Prompt = "(enter your firm's state / province)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's state / province")]
        [StringLength(50, MinimumLength = 1, ErrorMessage = "State / Province may not exceed 50 characters")]
        public string State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        [Display(Name = "Postal Code", Prompt = "(enter your firm's postal code)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's postal code")]
        [StringLength(25, MinimumLength = 1, ErrorMessage = "Postal Code may not exceed 25 characters")]
        [DataType(DataType.PostalCode)]
        public string PostalCode
        {
            get { return _postalCode; }
            set { SetProperty(ref _postalCode, value); }
        }

        [Display(Name = "Country", Prompt = "(enter your firm's country)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your firm's country")]
        [StringLength(50, MinimumLength = 1, ErrorMessage = "Country max not exceed 50 characters")]
        public string Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }

        [Display(Name = "Professional Role", Prompt = "(select your professional role)")]
        [Picker(true, nameof(UserType.Description), nameof(UserType.RowId), ErrorMessage = "Please select a Professional role")]
        public UserType UserType
        {
            get { return _userType; }
            set { SetProperty(ref _userType, value); }
        }

        /// <summary>
        /// No attribute rules apply; Validate requires a non-blank value only when IsJoiningFirm is
        /// true.
        /// </summary>
        [Display(Name = "Company Admin Email", Prompt = "(your company administrator's email)")]
        public string AdminEmail
        {
            get { return _adminEmail; }
            set { SetProperty(ref _adminEmail, value); }
        }

        /// <summary>
        /// Within this class it is set only by a check that returns OK, and it decides which group
        /// of fields Validate checks.
        /// </summary>
        public bool IsJoiningFirm
        {
            get { return _isJoiningFirm; }
            protected set { SetProperty(ref _isJoiningFirm, value); }
        }

        #region Creation
        public event EventHandler<GenericUser> AccountCreated;

        /// <summary>
        /// Sent unchanged in the create request; this class never assigns it, so it keeps the enum
        /// default unless a derived class sets it.
        /// </summary>
        public PlatformCodes PlatformCode { get; protected set; }
        protected IUserBase RequestingUser { get; } //if they were the logged in user, who was that

        public ICommand EmailExistsCommand { get; }
        public ICommand EmailExistsJoinExistingCompanyCommand { get; }

        /// <summary>
        /// Clears the flag and the message first so no earlier result lingers, then stops before
        /// any API call on a blank or invalid address. On OK an in-use address sets an error that
        /// points the user to login, while a free address loads the roles. In both cases
        /// IsJoiningFirm records which command ran. On Error the response error goes to SetError.
        /// Any other response code leaves the cleared state.
        /// </summary>
        protected virtual async Task DoEmailExists(bool joinExistingCompany)
        {
            try
            {
                IsEmailInUse = true;
                ErrorMessage = null;

                if (string.IsNullOrWhiteSpace(Email))
                {
                    ErrorMessage = "Please enter an email address";
                    return;
                }

                // Runs only the Email attribute rules (required, format, length 3 to 256). This
                // happens before IsBusy is set, so the early return below has no busy state to
                // undo.
                var results = Validate(nameof(Email));
                
                // The null-conditional makes a null list compare as false, so null means the
                // address passed.
                if (results?.Count > 0)
                {
                    return;
                }

                IsBusy = true;
                BusyMessage = "Checking email address...";
                var response = await Client.EmailExists<UserType>(Email);

                switch (response.ResponseCode)
                {
                    case ApiResonseCode.OK:
                        {
                            IsEmailInUse = response.EmailExists;
                            if (IsEmailInUse)
                            {
                                ErrorMessage = "The email " + Email + " is already in our system. Please go back and try logging in.";
                            }
                            else
                            {
                                // The roles of an earlier check are replaced, not added to.
                                UserTypes.Clear();
                                foreach (var userType in response.Items)
                                {
                                    UserTypes.Add(userType);
                                }
                            }

                            // Set whether or not the address is in use.
                            IsJoiningFirm = joinExistingCompany;
                        }
                        break;
                    case ApiResonseCode.Error:
                        SetError(response.Error);
                        break;
                }

                // Reached after either response code. The catch below passes the exception to
                // SetError.
                IsBusy = false;
                BusyMessage = null;
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
        }

        public ICommand CreateAccountCommand { get; }

        /// <summary>
        /// Always checks the personal fields. It then checks either the firm fields, for a new
        /// firm, or a non-blank admin e-mail, when joining a firm. Null stands for no failures: a
        /// list is created or extended only when there is something to add, and DoCreateAccount
        /// treats any non-null list as failure. Example: joining a firm with valid personal fields
        /// but a blank AdminEmail gives a one-item list.
        /// </summary>
        protected override List<ValidationResult> Validate()
        {
            // Includes the Compare rule on PasswordConfirm, so mismatched passwords fail here.
            var results = Validate(nameof(Email), nameof(FirstName), nameof(LastName), nameof(PhoneNumber), nameof(JobTitle), nameof(Password), nameof(PasswordConfirm), nameof(UserType));

            if (!IsJoiningFirm)
            {
                var companyValidationResults = Validate(nameof(CompanyName), nameof(StreetAddress), nameof(City), nameof(State), nameof(PostalCode), nameof(Country));
                if (companyValidationResults != null)
                {
                    if (results == null)
                    {
                        results = companyValidationResults;
                    }
                    else
                    {
                        // Merges the firm failures into the personal ones so both are shown
                        // together.
                        results.AddRange(companyValidationResults);
                    }
                }
            }
            else
            {
                // Only blankness is checked here; the admin e-mail gets no format rule.
                if (string.IsNullOrWhiteSpace(AdminEmail))
                {
                    if (results == null)
                    {
                        results = new List<ValidationResult>();
                    }
                    results.Add(new ValidationResult("Please enter your company admin's email"));
                }

            }

            return results;
        }

        /// <summary>
        /// Validates first and shows any failures through MessageDisplay without calling the API.
        /// It then builds the request from the form and raises its verification type according to
        /// who is asking. On OK it stores the returned user and raises AccountCreated. On Error it
        /// shows the server message and allows a retry. Exceptions go to
        /// MessageDisplay.DisplayError rather than SetError.
        /// </summary>
        protected virtual async Task DoCreateAccount()
        {
            try
            {
                var results = Validate();
                if (results != null)
                {
                    await MessageDisplay.DisplayValidationResults(results);
                    return;
                }

                ErrorMessage = null;
                IsBusy = true;
                // Retry is turned off while the request is in flight and turned back on only by an
                // Error response.
                CanRetry = false;
                BusyMessage = "Creating account. Please wait...";

                //don't need to verify email, we already did that
                CreateAccountRequest request = new CreateAccountRequest
                {
                    Email = Email,
                    FirstName = FirstName,
                    LastName = LastName,
                    PhoneNumber = PhoneNumber,
                    JobTitle = JobTitle,
                    Password = Password,                
                    CompanyName = CompanyName,
                    StreetAddress = StreetAddress,
                    City = City,
                    State = State,
                    PostalCode = PostalCode,
                    Country = Country,
                    UserType = UserType,
                    AdminEmail = AdminEmail,
                    FirmGuid = Listing?.RowId,
                    UserId = RequestingUser?.RowId ?? Guid.Empty,
                    PlatformCode = PlatformCode,
                    VerificationType = VerificationTypes.Unverified
                };

                // The request sends FirmGuid as null without a listing and UserId as Guid.Empty
                // without a requesting user. Company fields are sent even when joining a firm.
                // Verification starts as Unverified and can change only when a requesting user
                // with a user type id exists. An agent-or-higher type gives UpdatedByAgent,
                // otherwise a company admin gives VerifiedByUser, and anyone else stays
                // Unverified. The agent check wins when both apply.
                if (RequestingUser?.UserTypeId != null)
                {
                    // If no user type is found for the id, the admin check below still runs.
                    IUserType userType = await Manager.Core.GetUserTypeAsync(RequestingUser.UserTypeId);
                    if (userType != null && userType.IsAgentOrHigher())
                    {
                        request.VerificationType = VerificationTypes.UpdatedByAgent;
                    }
                    else if (RequestingUser?.IsCompanyAdmin() ?? false)
                    {
                        request.VerificationType = VerificationTypes.VerifiedByUser;
                    }
                }

                var response = await Client.CreateAccount<GenericUser>(request);
                switch (response.ResponseCode)
                {
                    case ApiResonseCode.OK:
                        {
                            // Item is set before the event is raised so that handlers receiving it
                            // see the same user.
                            Item = response.User;
                            IsBusy = false;

                            // With no subscribers nothing is raised, and the created user stays
                            // available in Item.
                            AccountCreated?.Invoke(this, Item);
                        }
                        break;
                    // CanRetry lets the user send the request again.
                    case ApiResonseCode.Error:
                        {
                            IsBusy = false;
                            ErrorMessage = response.Message;
                            CanRetry = true;
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                await MessageDisplay.DisplayError(ex);
            }

        }
        #endregion
    }
}
