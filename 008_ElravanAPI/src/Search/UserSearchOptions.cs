/*
 * Holds the filters for a user search: name, email, company and phone text, approval and admin
 * flags, a user type, a verification type and a firm. Every property raises change notifications
 * through SetProperty, and none is marked SearchOptionPersist, so nothing here is listed for
 * saving. Reset returns each filter to its starting value, which is null or NotSet except
 * IsApproved, which goes back to true.
 */
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Data;
using Elravan.API.Data.User;
using System;

using DAttrs = System.ComponentModel.DataAnnotations;

namespace Elravan.API.Search
{
    public class UserSearchOptions : SearchOptionsBase
    {
        #region Properties

        private string _email;
        public string Email
        {
            get { return _email; }
            set { this.SetProperty(ref _email, value); }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { this.SetProperty(ref _firstName, value); }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { this.SetProperty(ref _lastName, value); }
        }

        private string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set { this.SetProperty(ref _companyName, value); }
        }

        private string _workPhone;
        public string WorkPhone
        {
            get { return _workPhone; }
            set { this.SetProperty(ref _workPhone, value); }
        }

        private string _volumes;
        public string Volumes
        {
            get { return _volumes; }
            set { this.SetProperty(ref _volumes, value); }
        }

        /// <summary>
        /// Starts at true rather than null, and Reset restores true, so approval is part of the
        /// filter until a caller sets it to null or false.
        /// </summary>
        private bool? _isApproved = true;
        public bool? IsApproved
        {
            get { return _isApproved; }
            set { this.SetProperty(ref _isApproved, value); }
        }

        /// <summary>
        /// Holds a user type object rather than an id; Reset clears it to null.
        /// </summary>
        private IUserType _userType;
        public IUserType UserType
        {
            get { return _userType; }
            set { this.SetProperty(ref _userType, value); }
        }

        private VerificationTypes _verificationType;
        /// <summary>
        /// Verification type to filter on
        /// </summary>
        public VerificationTypes VerificationType
        {
            get { return _verificationType; }
            set { this.SetProperty(ref _verificationType, value); }
        }

        private bool? _isCompanyAdmin;
        /// <summary>
        /// Gets or sets a flag indicating that the user is a Company Admin
        /// </summary>
        public bool? IsCompanyAdmin
        {
            get { return _isCompanyAdmin; }
            set { this.SetProperty(ref _isCompanyAdmin, value); }
        }

        /// <summary>
        /// Nullable, so a search is not tied to any firm until one is given, and Reset removes that
        /// firm again.
        /// </summary>
        private Guid? _firmGuid;
        /// <summary>
        /// Unique identifier for the firm this user belongs to.
        /// </summary>
        public Guid? FirmGuid
        {
            get { return _firmGuid; }
            set { this.SetProperty(ref _firmGuid, value); }
        }


        #endregion

        /// <summary>
        /// Puts the options back to the field starting values, so a reset instance filters the same
        /// way as a newly constructed one.
        /// </summary>
        public override void Reset()
        {
            Email = null;
            FirstName = null;
            LastName = null;
            CompanyName = null;
            WorkPhone = null;
            Volumes = null;
            IsApproved = true;
            UserType = null;
            VerificationType = VerificationTypes.NotSet;
            IsCompanyAdmin = null;
            FirmGuid = null;
        }
    }
}
