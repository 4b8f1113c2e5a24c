/*
 * Base for a profile editor. OnItemChanged copies the user's fields into editable properties, and
 * edits to those properties mark the form modified. SaveItem validates, checks a changed e-mail
 * against the member API, copies the values back onto the user and saves it through the database
 * manager. Derived classes supply the API client. The company-admin choice and the password reset
 * are applied only when the model is built with includeAdminSettings. The reset password fields
 * count in validation only while IsShowingPassword is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.CMS.API;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using DorvaLix.Core.ViewModels;
using Elravan.API.Attributes;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.Generic;
using Elravan.API.ServiceLayer;

namespace Elravan.API.Models.Account
{
    public abstract class EditProfileModel : ViewModelItem<IUserBase>
    {
        /// <summary>
        /// A two-option yes/no list. Its selected value is the admin flag that is loaded and saved,
        /// and IsCompanyAdmin exposes its selected item.
        /// </summary>
        public BooleanCollection IsCompanyAdminChoices { get; } = new BooleanCollection("YES - Company Admin", "NO - standard user");

        /// <summary>
        /// The e-mail as loaded; SaveItem compares against it to decide whether an in-use check is
        /// needed.
        /// </summary>
        private string _emailOrig;
        private string _email;
        private string _firstName;
        private string _lastName;
        private string _jobTitle;
        private string _workPhone;
        private bool _isShowingPassword;
        private string _resetPasswordValue1;
        private string _resetPasswordValue2;

        /// <summary>
        /// May return null, in which case a changed e-mail cannot be checked and the save stops
        /// with an error.
        /// </summary>
        protected abstract MemberHttpClient GetMemberHttpClient();

        /// <summary>
        /// New users start with the password fields shown. SaveItem applies the password only when
        /// includeAdminSettings is true.
        /// </summary>
        protected EditProfileModel(IUserBase user, ICommandCreator creator, IDatabaseManager manager, bool includeAdminSettings = false, bool isNewUser = false) : base(null, creator)
        {
            IncludeAdminSettings = includeAdminSettings;
            IsNewUser = isNewUser;
            Title = Resources.EditProfile_Title;
            Manager = manager;
            Item = user;

            ResetPasswordCommand = creator.CreateCommand(ResetPasswordCommandHandler);

            if (IsNewUser)
            {
                IsShowingPassword = true;
            }
        }

        public bool IncludeAdminSettings { get; }
        public bool IsNewUser { get; }
        public IDatabaseManager Manager { get; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Email address is required.")]
        [EmailAddress(ErrorMessage = "Please enter a valid email address")]
        [StringLength(256, MinimumLength = 3, ErrorMessage = "Please enter a valid email address")]
        [Display(Name = "Email Address", Prompt = "enter your email address")]
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email,value); }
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



        [Display(Name = "Job Title", Prompt = "(enter your job title)")]
        [StringLength(50, ErrorMessage = "Job title cannot exceed 50 characters")]
        public string JobTitle
        {
            get { return _jobTitle; }
            set { SetProperty(ref _jobTitle, value); }
        }

        [Display(Name = "Phone Number", Prompt = "(enter your phone number)")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter your phone number")]
        [StringLength(30, ErrorMessage = "Phone cannot exceed 30 characters")]
        [DataType(DataType.PhoneNumber, ErrorMessage = "Enter your phone number")]
        public string WorkPhone
        {
            get { return _workPhone; }
            set { SetProperty(ref _workPhone, value); }
        }

        
        [Display(Name = "Company Administrator")]
        [Picker(true, nameof(NameValueItem.Name), nameof(NameValueItem.Value), ErrorMessage = "Please select company admin choice")]
        public NameValueItem IsCompanyAdmin
        {
            // There is no backing field; both accessors go through IsCompanyAdminChoices. The
            // change notice is raised by hand so that OnPropertyChanged can mark the form
            // modified.
            get { return IsCompanyAdminChoices.SelectedItem; }
            set
            {
                IsCompanyAdminChoices.SelectedItem = value;
                OnPropertyChanged(nameof(IsCompanyAdmin));
            }
        }

        public bool IsShowingPassword
        {
            get { return _isShowingPassword; }
            set { SetProperty(ref _isShowingPassword, value); }
        }

        [Display(Name = "Reset Password - Enter a password at least 4 characters in length", Prompt = "(enter password)")]
        [Password]
        public string ResetPasswordValue1
        {
            get { return _resetPasswordValue1; }
            set { SetProperty(ref _resetPasswordValue1, value); }
        }

        [Display(Name = "Reset Password - Confirm Password", Prompt = "(confirm password)")]
        [Password]
        [Compare(nameof(ResetPasswordValue1), ErrorMessage = "Passwords do not match")]
        public string ResetPasswordValue2
        {
            get { return _resetPasswordValue2; }
            set { SetProperty(ref _resetPasswordValue2, value); }
        }

        /// <summary>
        /// Marks the form modified for edits to the profile fields and the first reset password;
        /// the confirm field is not in the list. The admin choice counts only when admin settings
        /// are included.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Email):
                case nameof(FirstName):
                case nameof(LastName):
                case nameof(JobTitle):
                case nameof(WorkPhone):
                case nameof(ResetPasswordValue1):
                    {
                        IsModified = true;
                    }
                    break;
                case nameof(IsCompanyAdmin):
                    {
                        if (IncludeAdminSettings)
                        {
                            IsModified = true;
                        }
                    }
                    break;

            }
        }

        protected override void OnItemChanged()
        {
            _emailOrig = Item?.Email;
            Email = Item?.Email;
            FirstName = Item?.FirstName;
            LastName = Item?.LastName;
            JobTitle = Item?.Title;
            WorkPhone = Item?.WorkPhone;

            if (IncludeAdminSettings)
            {
                // A null item or a null result maps to the "not admin" choice.
                IsCompanyAdminChoices.SelectedValue = Item?.IsCompanyAdmin() ?? false;
            }

            base.OnItemChanged();
            // The property setters above can flag the form as modified, so the flag is cleared
            // last to start from an unedited state.
            IsModified = false;
        }

        /// <summary>
        /// Takes the base result. While the password fields are hidden, it drops every failure that
        /// names either reset password field and reports valid if nothing else remains. Example:
        /// hidden fields with only a ResetPasswordValue2 mismatch give true and an empty list. When
        /// the fields are shown, or other failures remain, the base result stands.
        /// </summary>
        public override bool IsValid(out List<ValidationResult> results)
        {
            var result = base.IsValid(out results);

            if (results != null)
            {
                if (!IsShowingPassword)
                {
                    // Iterates over a copy so that removing from the list does not disturb the
                    // enumeration.
                    foreach (var validationResult in results.ToArray())
                    {
                        if (validationResult.MemberNames.Contains(nameof(ResetPasswordValue1)))
                        {
                            results.Remove(validationResult);
                        }

                        if (validationResult.MemberNames.Contains(nameof(ResetPasswordValue2)))
                        {
                            results.Remove(validationResult);
                        }
                    }

                    if (results.Count == 0)
                    {
                        return true;
                    }
                }

                
            }

            return result;
        }

        /// <summary>
        /// An unmodified form is closed through DoCancel without saving. Otherwise validation runs,
        /// a changed e-mail is checked with the API, and only a fully valid form is copied onto
        /// Item, saved, passed to the base save and closed. Failures set ErrorMessage and leave the
        /// form open; exceptions go to SetError.
        /// </summary>
        protected override async Task SaveItem()
        {
            try
            {
                if (!IsModified)
                {
                    await DoCancel();
                    return;
                }

                var isValid = IsValid(out var results);

                // A null Email is compared as empty. The comparison ignores case, so changing only
                // the letter case skips the in-use check.
                if(!(Email ?? string.Empty).Equals(_emailOrig,StringComparison.OrdinalIgnoreCase))
                {
                    //the verify email flow handles setting a new password, we don't need to do this here.
                    var client = GetMemberHttpClient();
                    if (client == null)
                    {
                        ErrorMessage = "Unable to validate your new email address.";
                        return;
                    }
                    var response = await client.EmailExists<UserType>(Email);
                    // A failed check does not count as a free e-mail.
                    if (response.ResponseCode != ApiResonseCode.OK)
                    {
                        ErrorMessage = "Unable to validate your new email address.";
                        return;
                    }
                    if(response.EmailExists)
                    {
                        if (results == null)
                        {
                            results = new List<ValidationResult>();
                        }
                        // The failure names Email so it is reported against that field alongside
                        // the other validation results.
                        results.Add(new ValidationResult(Email + " is already in use.", new List<string>() { nameof(Email) }));
                        isValid = false;
                    }
                }

                if (!isValid)
                {
                    // ResultsAsString turns every remaining failure into text after a fixed
                    // heading.
                    ErrorMessage = "Please correct the following: " + Environment.NewLine +
                                   results.ResultsAsString();
                    return;
                }

                Item.Email = Email;
                Item.FirstName = FirstName;
                Item.LastName = LastName;
                Item.Title = JobTitle;
                Item.WorkPhone = WorkPhone;

                if (IncludeAdminSettings)
                {
                    // With no selection the user is saved as not an admin.
                    Item.IsCompanyAdmin(IsCompanyAdminChoices.SelectedValue ?? false);

                    // A password is set only with admin settings. Without them, the reset fields
                    // are ignored even when shown.
                    if (IsShowingPassword)
                    {
                        // NetworkCredential is used only to turn the plain string into a
                        // SecureString for SetPassword.
                        var networkCredential = new NetworkCredential("", ResetPasswordValue1);
                        Item.SetPassword(networkCredential.SecurePassword);
                    }
                }

                // Saving happens before the base save and DoCancel, so the form closes only after
                // SaveUserAsync completes without throwing.
                await Manager.Core.SaveUserAsync(Item, true);
                await base.SaveItem();
                await DoCancel();
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
        }
        #region Reset Password
        public ICommand ResetPasswordCommand { get; }

        /// <summary>
        /// Only reveals the password fields; nothing is reset until SaveItem runs with admin
        /// settings.
        /// </summary>
        protected virtual void ResetPasswordCommandHandler()
        {
            IsShowingPassword = true;
        }

        #endregion
    }
}
