/*
 * Holds a bindable search-result snapshot of a user, filled from an IUserBase through the
 * constructor or the FromUser overloads. The name setters keep FullName derived from the last and
 * first names. The approval and verification setters clear a cached status color, which Color
 * recomputes on the next read. The generic FromUser overload adds a volumes summary that the base
 * overload leaves out, and Placeholders maps template tokens to property names.
 */
namespace Elravan.API.Search.Result
{
    using DorvaLix.CMS.API.Data;
    using DorvaLix.Core;
    using Elravan.API.Data.User;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Text;

    public class UserResult : ResultBase
    {
        private string _firstName;
        private string _lastName;
        private string _fullName;
        private string _companyName;
        private string _email;
        private string _workPhone;
        private string _volumes;
        private Guid? _firmId;
        private bool? _isApproved;
        private VerificationTypes _verificationType;
        private string _userType;
        private DateTimeOffset _createDate;
        private DateTimeOffset? _lastActivityDate;
        private ProfileOptions _options;

        /// <summary>
        /// Transparent marks Color as not yet computed; every computed value differs from it, so
        /// Color recomputes only after it is reset.
        /// </summary>
        private Color _color = Color.Transparent;

        /// <summary>
        /// A null user leaves every field at its default. A non-null one goes to the non-generic
        /// FromUser, so Volumes stays unset here.
        /// </summary>
        public UserResult(IUserBase user = null)
        {
            if (user != null)
            {
                this.FromUser(user);
            }
        }

        public string FirstName
        {
            get => this._firstName;
            set
            {
                // FullName is rebuilt after every first or last name change, so a value assigned
                // directly to FullName lasts only until the next name change.
                this.SetProperty(ref this._firstName, value);
                this.SetFullName();
            }
        }

        public string LastName
        {
            get => this._lastName;
            set
            {
                this.SetProperty(ref this._lastName, value);
                this.SetFullName();
            }
        }

        public string FullName
        {
            get => this._fullName;
            set => this.SetProperty(ref this._fullName, value);
        }

        public string CompanyName
        {
            get => this._companyName;
            set => this.SetProperty(ref this._companyName, value);
        }

        public string Email
        {
            get => this._email;
            set => this.SetProperty(ref this._email, value);
        }

        public string WorkPhone
        {
            get => this._workPhone;
            set => this.SetProperty(ref this._workPhone, value);
        }

        public string Volumes
        {
            get => this._volumes;
            set => this.SetProperty(ref this._volumes, value);
        }

        public Guid? FirmId
        {
            get => this._firmId;
            set => this.SetProperty(ref this._firmId, value);
        }

        public bool? IsApproved
        {
            get => this._isApproved;
            set
            {
                this.SetProperty(ref this._isApproved, value);
                // Resetting the cache makes the next Color read recompute from the new approval
                // state, even if the value did not change.
                this._color = Color.Transparent;
            }
        }

        public VerificationTypes VerificationType
        {
            get => this._verificationType;
            set
            {
                this.SetProperty(ref this._verificationType, value);
                this._color = Color.Transparent;
            }
        }

        public string UserType
        {
            get => this._userType;
            set => this.SetProperty(ref this._userType, value);
        }

        public DateTimeOffset CreateDate
        {
            get => this._createDate;
            set => this.SetProperty(ref this._createDate, value);
        }

        public DateTimeOffset? LastActivityDate
        {
            get => this._lastActivityDate;
            set => this.SetProperty(ref this._lastActivityDate, value);
        }

        public ProfileOptions Options
        {
            get => this._options;
            set => this.SetProperty(ref this._options, value);
        }

        /// <summary>
        /// Computed lazily and cached until IsApproved or VerificationType changes. Unapproved or
        /// null approval gives DarkRed; otherwise Unverified and VerifiedByUser give DarkRed,
        /// VerifiedByElravan DarkGreen, UpdatedByAgent Blue.
        /// </summary>
        public Color Color
        {
            get
            {
                if (this._color == Color.Transparent)
                {
                    // Empty is what remains when an approved user's verification type matches none
                    // of the cases; because Empty differs from Transparent, that result is cached
                    // as well.
                    this._color = Color.Empty;

                    // GetValueOrDefault(false) routes a null approval into this branch, so the
                    // verification type is never consulted then.
                    if (!this.IsApproved.GetValueOrDefault(false))
                    {
                        this._color = Color.DarkRed;
                    }
                    else
                    {
                        switch (this.VerificationType)
                        {
                            case VerificationTypes.Unverified:
                            case VerificationTypes.VerifiedByUser:
                                this._color = Color.DarkRed;
                                break;

                            case VerificationTypes.VerifiedByElravan:
                                this._color = Color.DarkGreen;
                                break;

                            case VerificationTypes.UpdatedByAgent:
                                this._color = Color.Blue;
                                break;
                        }
                    }
                }

                return this._color;
            }
        }

        public void FromUser<V, A, C, T>(IUser<V, A, C, T> user)
            where V : IUserVolume
            where A : IUserSubAccount
            where C : IUserCommunication
            where T : ITerritory
        {
            // The cast selects the non-generic overload, which fills the shared fields before the
            // volumes summary is built.
            this.FromUser((IUserBase)user);

            StringBuilder volumes = new StringBuilder();

            // Volumes are sorted descending by their Volume value, and each token is the volume
            // followed directly by its quantity in N0 format, with ", " passed as separator; a
            // quantity of 1200 renders as 1,200 under an en-US culture.
            foreach (var volume in user.Volumes.OrderByDescending(v => v.Volume))
            {
                volumes.AppendToken($"{volume.Volume}{volume.Quantity:N0}", ", ");
            }

            // An empty volume list gives an empty string rather than null.
            this.Volumes = volumes.ToString();
        }

        /// <summary>
        /// Copies the shared fields but not Volumes or UserType. Setting FirstName and then
        /// LastName recomputes FullName twice, and the second pass gives the final value. The
        /// IsApproved and VerificationType assignments both reset the cached color.
        /// </summary>
        public void FromUser(IUserBase user)
        {
            this.RowId = user.RowId;
            this.FirstName = user.FirstName;
            this.LastName = user.LastName;
            this.CompanyName = user.CompanyName;
            this.Email = user.Email;
            this.WorkPhone = user.WorkPhone;
            this.IsApproved = user.IsApproved;
            this.FirmId = user.FirmGuid;
            this.VerificationType = user.VerificationType;
            this.CreateDate = user.CreateDate;
            this.LastActivityDate = user.LastActivityDate;
            this.Options = user.Options;
        }

        /// <summary>
        /// Builds the name last name first: a blank or whitespace-only last name is skipped, then
        /// the first name is appended through AppendToken with ", " as separator.
        /// </summary>
        private void SetFullName()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(this.LastName))
            {
                sb.Append(this.LastName);
            }

            sb.AppendToken(this.FirstName, ", ");

            this.FullName = sb.ToString();
        }

        /// <summary>
        /// Returns a new list on every read, linking each template token to the property name whose
        /// value it stands for; the Password and Message entries name no property declared on this
        /// class.
        /// </summary>
        public static List<CmsTemplatePlaceholder> Placeholders
        {
            get
            {
                return new List<CmsTemplatePlaceholder>()
                {
                    new CmsTemplatePlaceholder(null) { PropertyName = nameof(FirstName), PlaceholderName = "First Name", PlaceholderText = "%FNAME%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = nameof(LastName), PlaceholderName = "Last Name", PlaceholderText = "%LNAME%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = nameof(FullName), PlaceholderName = "Full Name", PlaceholderText = "%FULL_NAME%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = nameof(CompanyName), PlaceholderName = "Company Name", PlaceholderText = "%COMPANY%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = nameof(Email), PlaceholderName = "Email", PlaceholderText = "%EMAIL%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = nameof(WorkPhone), PlaceholderName = "Work Phone", PlaceholderText = "%WORK_PHONE%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = "Password", PlaceholderName = "Password", PlaceholderText = "%PASSWORD%" },
                    new CmsTemplatePlaceholder(null) { PropertyName = "Message", PlaceholderName = "Message", PlaceholderText = "%MESSAGE%" },
                };
            }
        }
    }
}
