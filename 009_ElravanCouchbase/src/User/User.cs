using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Couchbase.Lite;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.EBook;

namespace Elravan.Couchbase.User
{
    /// <summary>
    /// IsReference makes Newtonsoft.Json write $id/$ref markers, so an object reached more than
    /// once, such as this owner seen from its child records, is written once and later referenced
    /// instead of being serialized again.
    /// </summary>
    [JsonObject(IsReference = true)]
    public class User : CouchbaseDocumentCreateModify, IUser<UserVolume, UserSubAccount, UserCommunication, Territory>
    {
        /// <summary>
        /// Each owned collection is created with this user as its owner, which lets the child
        /// records reach back to the user that holds them.
        /// </summary>
        private readonly DocumentCollectionOwned<User, UserVolume> _volumes;
        private readonly DocumentCollectionOwned<User, UserSubAccount> _subAccounts;
        private readonly DocumentCollectionOwned<User, UserCommunication> _communication;
        private readonly List<string> _roles;
        private string _username;
        private string _email;
        private Guid _userTypeId;
        private Guid? _firmGuid;
        private bool _isApproved;
        private bool _isLockedOut;
        private DateTimeOffset? _lastLoginDate;
        private DateTimeOffset? _lastActivityDate;
        private DateTimeOffset? _lastLockoutDate;

        public User()
          : base("User")
        {
            // New profiles start with these two option flags set; FromDocument replaces the value
            // with whatever is stored.
            Options = ProfileOptions.EMailNoticesEnabled | ProfileOptions.SellerProfileModeFull;
            TerritoryList = new System.Collections.ObjectModel.Collection<Territory>();
            _communication = new DocumentCollectionOwned<User, UserCommunication>(this);
            _subAccounts = new DocumentCollectionOwned<User, UserSubAccount>(this);
            _volumes = new DocumentCollectionOwned<User, UserVolume>(this);
            _roles = new List<string>();
        }

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                SetProperty(ref _email, value, nameof(Email));
                // UserName follows Email only while UserName is blank: setting Email "a@x" on a
                // new user also sets UserName to "a@x", but once UserName holds "bob" a later
                // Email change leaves it alone.
                if (string.IsNullOrWhiteSpace(UserName))
                    UserName = value;
            }
        }

        public string UserName
        {
            get
            {
                return _username;
            }

            set
            {
                SetProperty(ref _username, value, nameof(UserName));
            }
        }

        public Guid UserTypeId
        {
            get
            {
                return _userTypeId;
            }

            set
            {
                SetProperty(ref _userTypeId, value, nameof(UserTypeId));
            }
        }

        public Guid? FirmGuid
        {
            get
            {
                return _firmGuid;
            }

            set
            {
                SetProperty(ref _firmGuid, value, nameof(FirmGuid));
            }
        }

        public string Territories { get; set; }
        public ProfileOptions Options { get; set; }
        public string Comments { get; set; }
        public VerificationTypes VerificationType { get; set; }

        public bool IsApproved
        {
            get
            {
                return _isApproved;
            }

            set
            {
                SetProperty(ref _isApproved, value, nameof(IsApproved));
            }
        }

        public bool IsLockedOut
        {
            get
            {
                return _isLockedOut;
            }

            set
            {
                SetProperty(ref _isLockedOut, value, nameof(IsLockedOut));
            }
        }

        public DateTimeOffset? LastLoginDate
        {
            get
            {
                return _lastLoginDate;
            }

            set
            {
                SetProperty(ref _lastLoginDate, value, nameof(LastLoginDate));
            }
        }

        public DateTimeOffset? LastActivityDate
        {
            get
            {
                return _lastActivityDate;
            }

            set
            {
                SetProperty(ref _lastActivityDate, value, nameof(LastActivityDate));
            }
        }

        public DateTimeOffset? LastLockoutDate
        {
            get
            {
                return _lastLockoutDate;
            }

            set
            {
                SetProperty(ref _lastLockoutDate, value, nameof(LastLockoutDate));
            }
        }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your first name")]
        public string FirstName { get; set; }
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your last name")]
        public string LastName { get; set; }
        public string BusinessEmail { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your company name")]
        public string CompanyName { get; set; }
        public string Title { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your firm's street address")]
        public string Address1 { get; set; }
        public string Address2 { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your firm's city name")]
        public string CityName { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your firm's state")]
        public string State { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your firm's postal code")]
        public string PostalCode { get; set; }

        public Guid? CountryGuid { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Please provide your work phone number")]
        public string WorkPhone { get; set; }
        public UserStartPages StartPage { get; set; }
        public NotificationReminderCounts NotificationReminderCount { get; set; }
        public NotificationIntervals NotificationInterval { get; set; }
        public NotificationAdvanceNotice NotificationAdvanceNotice { get; set; }
        public PlatformCodes ModifyPlatform { get; set; }
        public string Password { get; set; }
        public MarketBuyerOptions MarketBuyerOption { get; set; }
        public MarketSellerOptions MarketSellerOption { get; set; }

        public IList<Territory> TerritoryList { get; }
        public IList<UserVolume> Volumes => _volumes;
        public IList<UserSubAccount> SubAccounts => _subAccounts;
        public IList<UserCommunication> Communication => _communication;
        public IList<string> Roles => _roles;

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            // The stored int passes through a byte before the enum cast, so only its low 8 bits
            // survive; a stored 257 loads as 1.
            ModifyPlatform = (PlatformCodes)(byte)doc.GetInt(nameof(ModifyPlatform));
            Email = doc.GetString(nameof(Email));
            // This line runs after Email is set, so the stored UserName, even null, replaces
            // whatever the Email setter copied into it.
            UserName = doc.GetString(nameof(UserName));
            // UserTypeId is read as required, while FirmGuid and CountryGuid are read as optional
            // and may come back null.
            UserTypeId = doc.GetGuidRequired(nameof(UserTypeId));
            FirmGuid = doc.GetGuid(nameof(FirmGuid));
            Territories = doc.GetString(nameof(Territories));
            Options = (ProfileOptions)doc.GetInt(nameof(Options));
            Comments = doc.GetString(nameof(Comments));
            VerificationType = (VerificationTypes)doc.GetInt(nameof(VerificationType));
            IsApproved = doc.GetBoolean(nameof(IsApproved));
            IsLockedOut = doc.GetBoolean(nameof(IsLockedOut));
            LastLoginDate = doc.GetDateOptional(nameof(LastLoginDate));
            LastActivityDate = doc.GetDateOptional(nameof(LastActivityDate));
            LastLockoutDate = doc.GetDateOptional(nameof(LastLockoutDate));
            Password = doc.GetString(nameof(Password));
            FirstName = doc.GetString(nameof(FirstName));
            LastName = doc.GetString(nameof(LastName));
            BusinessEmail = doc.GetString(nameof(BusinessEmail));
            CompanyName = doc.GetString(nameof(CompanyName));
            Title = doc.GetString(nameof(Title));
            Address1 = doc.GetString(nameof(Address1));
            Address2 = doc.GetString(nameof(Address2));
            CityName = doc.GetString(nameof(CityName));
            State = doc.GetString(nameof(State));
            PostalCode = doc.GetString(nameof(PostalCode));
            CountryGuid = doc.GetGuid(nameof(CountryGuid));
            WorkPhone = doc.GetString(nameof(WorkPhone));
            var c = doc.GetIntOptional(nameof(StartPage));
            // A document with no StartPage value loads as (UserStartPages)1 rather than 0, and the
            // three notification fields below load as 0 when absent.
            StartPage = c == null ? (UserStartPages)1 : (UserStartPages)c;
            MarketBuyerOption = (MarketBuyerOptions)doc.GetInt(nameof(MarketBuyerOption));
            MarketSellerOption = (MarketSellerOptions)doc.GetInt(nameof(MarketSellerOption));
            c = doc.GetIntOptional(nameof(NotificationInterval));
            NotificationInterval = c == null ? (NotificationIntervals)0 : (NotificationIntervals)c;
            c = doc.GetIntOptional(nameof(NotificationAdvanceNotice));
            NotificationAdvanceNotice = c == null ? (NotificationAdvanceNotice)0 : (NotificationAdvanceNotice)c;
            c = doc.GetIntOptional(nameof(NotificationReminderCount));
            NotificationReminderCount = c == null ? (NotificationReminderCounts)0 : (NotificationReminderCounts)c;

            // The owned lists are filled with this user as owner, so the children loaded from the
            // document point back to the current instance.
            doc.GetList(TerritoryList, nameof(TerritoryList), database);
            doc.GetListOwned(Volumes, nameof(Volumes), database, this);
            doc.GetListOwned(SubAccounts, nameof(SubAccounts), database, this);
            doc.GetListOwned(Communication, nameof(Communication), database, this);
            // Roles is cleared first so that loading into an existing instance replaces its roles
            // instead of appending to them; a missing array leaves the list empty.
            Roles.Clear();
            ArrayObject arrayObject = doc.GetArray(nameof(Roles));
            if (arrayObject != null)
                for (int index = 0; index < arrayObject.Count; ++index)
                    Roles.Add(arrayObject.GetString(index));
        }

        public override MutableDocument ToDocument()
        {
            MutableDocument mutableDocument = base.ToDocument();
            mutableDocument.SetInt(nameof(ModifyPlatform), (int)ModifyPlatform);
            mutableDocument.SetString(nameof(Email), Email);
            mutableDocument.SetString(nameof(UserName), UserName);
            mutableDocument.SetGuid(nameof(UserTypeId), UserTypeId);
            mutableDocument.SetGuid(nameof(FirmGuid), FirmGuid);
            mutableDocument.SetString(nameof(Territories), Territories);
            mutableDocument.SetList(nameof(TerritoryList), TerritoryList);
            mutableDocument.SetInt(nameof(Options), (int)Options);
            mutableDocument.SetString(nameof(Comments), Comments);
            mutableDocument.SetInt(nameof(VerificationType), (int)VerificationType);
            mutableDocument.SetBoolean(nameof(IsApproved), IsApproved);
            mutableDocument.SetBoolean(nameof(IsLockedOut), IsLockedOut);
            mutableDocument.SetDate(nameof(LastLoginDate), LastLoginDate);
            mutableDocument.SetDate(nameof(LastActivityDate), LastActivityDate);
            mutableDocument.SetDate(nameof(LastLockoutDate), LastLockoutDate);
            mutableDocument.SetString(nameof(Password), Password);
            mutableDocument.SetString(nameof(FirstName), FirstName);
            mutableDocument.SetString(nameof(LastName), LastName);
            mutableDocument.SetString(nameof(BusinessEmail), BusinessEmail);
            mutableDocument.SetString(nameof(CompanyName), CompanyName);
            mutableDocument.SetString(nameof(Title), Title);
            mutableDocument.SetString(nameof(Address1), Address1);
            mutableDocument.SetString(nameof(Address2), Address2);
            mutableDocument.SetString(nameof(CityName), CityName);
            mutableDocument.SetString(nameof(State), State);
            mutableDocument.SetString(nameof(PostalCode), PostalCode);
            mutableDocument.SetGuid(nameof(CountryGuid), CountryGuid);
            mutableDocument.SetString(nameof(WorkPhone), WorkPhone);
            mutableDocument.SetInt(nameof(StartPage), (int)StartPage);
            mutableDocument.SetInt(nameof(NotificationInterval), (int)NotificationInterval);
            mutableDocument.SetInt(nameof(NotificationAdvanceNotice), (int)NotificationAdvanceNotice);
            mutableDocument.SetInt(nameof(NotificationReminderCount), (int)NotificationReminderCount);
            // Volumes are written in descending order of what BookYearFromVolume returns for each;
            // only the stored order changes, and the in-memory list keeps its order.
            mutableDocument.SetList(nameof(Volumes), Volumes.OrderByDescending(v => v.BookYearFromVolume()).ToList());
            mutableDocument.SetList(nameof(SubAccounts), SubAccounts);
            mutableDocument.SetList(nameof(Communication), Communication);
            mutableDocument.SetInt(nameof(MarketBuyerOption), (int)MarketBuyerOption);
            mutableDocument.SetInt(nameof(MarketSellerOption), (int)MarketSellerOption);

            // Roles go into a fresh array on every save, so the stored array always matches the
            // list exactly, including when the list is empty.
            var arrayObject = new MutableArrayObject();
            foreach (string role in Roles)
                arrayObject.AddString(role);
            mutableDocument.SetArray(nameof(Roles), arrayObject);

            // The document is placed in the user's own channel and the firm's channel; when
            // FirmGuid is null, a new random Guid is used instead, so the second channel differs
            // on each save.
            mutableDocument.SetChannels(RowId.ToChannel(), FirmGuid.GetValueOrDefault(Guid.NewGuid()).ToChannel());
            return mutableDocument;
        }

        public void SetPassword(System.Security.SecureString password)
        {
            // A null password clears the stored value instead of encrypting anything.
            if (password == null)
            {
                Password = null;
            }
            else
            {
                //encrypt and set the new password
                Password = Encrypt.EncryptString(new System.Net.NetworkCredential(string.Empty, password).Password);
            }
            // Password is an auto-property that does not raise change notices itself, so the
            // notice is raised here for both branches.
            OnPropertyChanged(nameof(Password));
        }

        /// <summary>
        /// Gets the actual password of the user.  This can throw security exceptions and should only be used when 
        /// needed and then removed from memory as soon as possible using <c>Dispose</c>
        /// </summary>
        /// <returns>The current password for this user.</returns>
        public System.Security.SecureString GetPassword()
        {
            //return a new network credential so getting the password int he clear is seamless
            string pw = Password;
            // A user with no stored password gets an empty SecureString rather than null.
            if (string.IsNullOrWhiteSpace(pw))
                return new System.Security.SecureString();
            return new System.Net.NetworkCredential(string.Empty, Encrypt.DecryptString(pw)).SecurePassword;
        }

        /// <summary>
        /// Looks up a volume by exact string match; a new one is added with create stamps, and an
        /// existing one is only changed and stamped when the quantity differs. Nothing is saved
        /// here, so the caller must persist the user. Example: calling with ("12", 5) when "12"
        /// already holds 5 returns it unchanged with its modify date untouched.
        /// </summary>
        public UserVolume AddUpdateVolume(string volume, int quantity, Guid userId)
        {
            var uv = Volumes.FirstOrDefault(v => v.Volume == volume);
            if (uv == null)
            {
                uv = new UserVolume(this)
                {
                    Volume = volume,
                    Quantity = quantity,
                    CreateDate = DateTimeOffset.Now,
                    CreateUserId = userId
                };
                Volumes.Add(uv);
            }
            else
            {
                // An equal quantity returns early, so ModifyDate and ModifyUserId record only real
                // changes.
                if (uv.Quantity == quantity)
                    return uv;
                uv.Quantity = quantity;
                uv.ModifyDate = DateTimeOffset.Now;
                uv.ModifyUserId = userId;
            }
            return uv;
        }

        /// <summary>
        /// Finds or creates the sub-user, saves it, then adds or updates the link in SubAccounts
        /// and saves this user, so both records are written before the link is returned.
        /// </summary>
        public async Task<UserSubAccount> AddUpdateSubAccountAsync(Guid subUserId, DatabaseCore coreDatabase, string email, string firstName, string lastName, bool isIsolated, string notes = null)
        {
            User user = null;
            // An empty id means no existing user is named, so a new id is made and the lookup
            // below falls through to the email address.
            if (subUserId == Guid.Empty)
                subUserId = Guid.NewGuid();
            else
                user = (User)await coreDatabase.GetUserAsync(subUserId).ConfigureAwait(false);
            // When a lookup by id finds nobody, the email address is tried next, so an existing
            // account with that email is reused rather than duplicated.
            if (user == null)
                user = (User)await coreDatabase.GetUserAsync(email).ConfigureAwait(false);
            if (user != null)
            {
                // A found user must carry the same FirmGuid as this user, and two null values
                // count as equal; otherwise the call throws before anything is saved.
                if (user.FirmGuid != FirmGuid)
                    throw new Exception("The user " + user.FullName() + " currently belongs to another company.");
                // The found user's RowId replaces the requested id, so the link below always
                // points at the record that exists.
                subUserId = user.RowId;
            }
            else
            {
                user = new User
                {
                    RowId = subUserId,
                    Email = email,
                    FirstName = firstName,
                    LastName = lastName,
                    FirmGuid = FirmGuid,
                    CreateDate = DateTimeOffset.Now,
                    IsLockedOut = false,
                    IsApproved = true,
                    UserTypeId = (await coreDatabase.GetUserTypesAsync().ConfigureAwait(false)).First(ut => ut.IsAdvertiser()).RowId
                };
            }
            await coreDatabase.SaveUserAsync(user, false);
            // Matching by SubUserId keeps one link per sub-user; calling again updates the same
            // entry instead of adding a second one.
            var userSubAccount = SubAccounts.FirstOrDefault(s => s.SubUserId == subUserId);
            if (userSubAccount == null)
            {
                userSubAccount = new UserSubAccount(this) { SubUserId = subUserId };
                SubAccounts.Add(userSubAccount);
            }
            userSubAccount.IsIsolated = isIsolated;
            // Notes is overwritten every time, so leaving out the optional argument clears any
            // existing notes.
            userSubAccount.Notes = notes;
            // This user is saved last so that the stored sub-account list includes the new or
            // changed link.
            await coreDatabase.SaveUserAsync(this, false);
            return userSubAccount;
        }

        /// <summary>
        /// Returns false without touching the database when no link exists; otherwise the linked
        /// user, if found, is saved as loaded, the link is removed and this user is saved.
        /// </summary>
        public async Task<bool> DeleteSubAccountAsync(Guid subUserId, DatabaseCore coreDatabase)
        {
            var userSubAccount = SubAccounts.FirstOrDefault(s => s.SubUserId == subUserId);
            if (userSubAccount == null)
                return false;
            var user = await coreDatabase.GetUserAsync(subUserId).ConfigureAwait(false);
            if (user != null)
                await coreDatabase.SaveUserAsync(user, false).ConfigureAwait(false);
            SubAccounts.Remove(userSubAccount);
            // The sub-user record itself stays in the database; only the link in this user's
            // SubAccounts is removed.
            await coreDatabase.SaveUserAsync(this, false).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Copies company name, address, city, state and phone from the firm's listing into this
        /// profile without saving it; if no listing exists for FirmGuid, nothing changes.
        /// </summary>
        public async Task CopyFromListingAsync(DatabaseEBook database)
        {
            var directory = await database.GetListingAsync(FirmGuid).ConfigureAwait(false);
            if (directory == null)
                return;
            CompanyName = directory.CardName;
            Address1 = directory.Address1;
            Address2 = directory.Address2;
            PostalCode = directory.PostalCode;
            var city = await database.GetCityAsync(directory.CityGuid).ConfigureAwait(false);
            // A missing city sets CityName to null and passes a null state id and area code to the
            // calls below.
            CityName = city?.Name;
            var state = await database.GetStateAsync(city?.StateGuid).ConfigureAwait(false);
            // State is only replaced when a state is found, so an unknown state keeps the current
            // value, unlike CityName.
            if (state != null)
                State = state.StateName;
            WorkPhone = directory.PhoneWithAreaCode(directory.Phone, city?.AreaCode);
        }
    }
}
