/*
 * Holds one directory card as a bindable, serializable object. ToGeneric copies an IDirectory's
 * editable fields onto a new Directory, and the constructor fixes BookName from the group passed
 * in. Settable members store through SetProperty from BindableCore. Display values such as
 * AddressFull, HasAd and CompanyNameAddress are computed on each read by calls against the
 * IDirectory interface and are kept out of JSON. SortName starts null and is filled only by
 * InitializeForBookAsync, which must be awaited after construction before SortName is read.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.EBook;
using System;
using System.Threading.Tasks;

namespace Elravan.API.Generic
{
    public class Directory : BindableCore, IDirectory
    {
        /// <summary>
        /// The group is used only here, to compute BookName once. The constructor does not store
        /// the group or set Group from it, and BookName has no setter.
        /// </summary>
        public Directory(IDirectoryGroup group)
        {
            _bookName = this.GetBookName(group);
        }

        private Guid _rowId;
        public Guid RowId { get { return _rowId; } set { SetProperty(ref _rowId, value); } }

        private Guid _groupGuid;
        public Guid GroupGuid { get { return _groupGuid; } set { SetProperty(ref _groupGuid, value); } }

        private ICardGroup _group;
        public ICardGroup Group { get { return _group; } set { SetProperty(ref _group, value); } }

        private string _cardName;
        /// <summary>
        /// Required and StringLength are data-annotation rules checked by validators that read
        /// them. The setter itself stores an empty or longer name without complaint.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Company Name", Prompt = "(enter the company name)")]
        [System.ComponentModel.DataAnnotations.StringLength(150, ErrorMessage = "Company name must be no longer than 150 characters")]
        public string CardName { get { return _cardName; } set { SetProperty(ref _cardName, value); } }

        private string _volume;
        public string Volume { get { return _volume; } set { SetProperty(ref _volume, value); } }

        private string _address1;
        [System.ComponentModel.DataAnnotations.Display(Name = "Street Address", Prompt = "(enter the street address)")]
        [System.ComponentModel.DataAnnotations.StringLength(100, ErrorMessage = "Address must be no longer than 100 characters")]
        public string Address1 { get { return _address1; } set { SetProperty(ref _address1, value); } }

        private string _address2;
        [System.ComponentModel.DataAnnotations.Display(Name = "Address Line 2", Prompt = "(enter the additional street address)")]
        [System.ComponentModel.DataAnnotations.StringLength(100, ErrorMessage = "Address 2 must be no longer than 100 characters")]
        public string Address2 { get { return _address2; } set { SetProperty(ref _address2, value); } }

        private Guid? _cityGuid;
        public Guid? CityGuid { get { return _cityGuid; } set { SetProperty(ref _cityGuid, value); } }

        private string _cityName;
        [System.ComponentModel.DataAnnotations.Display(Name = "City Name", Prompt = "(enter the city name)")]
        [System.ComponentModel.DataAnnotations.StringLength(100, ErrorMessage = "City name must be no longer than 100 characters")]
        public string CityName { get { return _cityName; } set { SetProperty(ref _cityName, value); } }

        private ICity _city;
        public ICity City { get { return _city; } set { SetProperty(ref _city, value); } }

        private Guid? _stateGuid;
        public Guid? StateGuid { get { return _stateGuid; } set { SetProperty(ref _stateGuid, value); } }

        private string _stateName;
        [System.ComponentModel.DataAnnotations.Display(Name = "State Name", Prompt = "(enter the state / province name)")]
        [System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 0, ErrorMessage = "State name must be no longer than 50 characters")]
        public string StateName { get { return _stateName; } set { SetProperty(ref _stateName, value); } }

        private string _stateAbbr;
        public string StateAbbr { get { return _stateAbbr; } set { SetProperty(ref _stateAbbr, value); } }

        private string _postalCode;
        /// <summary>
        /// PostalCode and CardName are the only Required fields here. Every other address part may
        /// stay null.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "ZIP / Postal Code", Prompt = "(enter the postal code)")]
        [System.ComponentModel.DataAnnotations.StringLength(25, ErrorMessage = "ZIP code must be no longer than 25 characters")]
        public string PostalCode { get { return _postalCode; } set { SetProperty(ref _postalCode, value); } }

        private string _county;
        [System.ComponentModel.DataAnnotations.Display(Name = "County", Prompt = "(enter the county name)")]
        [System.ComponentModel.DataAnnotations.StringLength(75, MinimumLength = 0, ErrorMessage = "County must be no longer than 75 characters")]
        public string County { get { return _county; } set { SetProperty(ref _county, value); } }

        private Guid? _countryGuid;
        public Guid? CountryGuid { get { return _countryGuid; } set { SetProperty(ref _countryGuid, value); } }

        private string _countryName;
        [System.ComponentModel.DataAnnotations.Display(Name = "Country Name", Prompt = "(enter the country name)")]
        [System.ComponentModel.DataAnnotations.StringLength(75, MinimumLength = 0, ErrorMessage = "Country must be no longer than 75 characters")]
        public string CountryName { get { return _countryName; } set { SetProperty(ref _countryName, value); } }

        private string _contactName;
        public string ContactName { get { return _contactName; } set { SetProperty(ref _contactName, value); } }

        private string _phone;
        public string Phone { get { return _phone; } set { SetProperty(ref _phone, value); } }

        private string _altPhone;
        public string AltPhone { get { return _altPhone; } set { SetProperty(ref _altPhone, value); } }

        private string _mobilePhone;
        public string MobilePhone { get { return _mobilePhone; } set { SetProperty(ref _mobilePhone, value); } }

        private string _fax;
        public string Fax { get { return _fax; } set { SetProperty(ref _fax, value); } }

        private string _email;
        public string Email { get { return _email; } set { SetProperty(ref _email, value); } }

        private string _website;
        public string Website { get { return _website; } set { SetProperty(ref _website, value); } }

        private string _notes;
        public string Notes { get { return _notes; } set { SetProperty(ref _notes, value); } }

        /// <summary>
        /// JsonIgnore keeps this computed value out of Newtonsoft serialization. The cast to
        /// IDirectory makes the name resolve to the interface-level AddressFull method rather than
        /// to this property of the same name.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string AddressFull { get { return ((IDirectory)this).AddressFull(); } }


        /// <summary>
        /// Built from CityName and StateAbbr (or StateName), as AddressFull shows it.
        /// </summary>
        public string CityNameStateAbbr { get { return ((ICard)this).CityNameStateAbbr(); } }

        private string _businessTypeName;
        public string BusinessTypeName { get { return _businessTypeName; } set { SetProperty(ref _businessTypeName, value); } }

        private Guid? _businessTypeGuid;
        public Guid? BusinessTypeGuid { get { return _businessTypeGuid; } set { SetProperty(ref _businessTypeGuid, value); } }

        private float _adHeight;
        public float AdHeight { get { return _adHeight; } set { SetProperty(ref _adHeight, value); } }

        private Data.AdWidths _adWidth;
        public Data.AdWidths AdWidth { get { return _adWidth; } set { SetProperty(ref _adWidth, value); } }

        /// <summary>
        /// AdFilename, AdEmails and AdWebsites are get-only with no initializer and no assignment
        /// in the constructor, so on this type they read null. AdEmails and AdWebsites lack
        /// JsonIgnore, so they are serialized as null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string AdFilename { get; }

        public string AdEmails { get; }

        public string AdWebsites { get; }

        /// <summary>
        /// AdImage is settable, but ToGeneric does not copy it, so it stays null after conversion
        /// until it is assigned. Without JsonIgnore, Newtonsoft writes it as a base64 string.
        /// </summary>
        public byte[] AdImage { get; set; }

        /// <summary>
        /// This is evaluated on each read through the IDirectory-level HasAd, so it reflects
        /// whatever the ad fields hold at that moment.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HasAd { get { return ((IDirectory)this).HasAd(); } }

        private string _specialRequirements;
        public string SpecialRequirements { get { return _specialRequirements; } set { SetProperty(ref _specialRequirements, value); } }

        private string _consulateCountry;
        public string ConsulateCountry { get { return _consulateCountry; } set { SetProperty(ref _consulateCountry, value); } }

        /// <summary>
        /// ServingCityGuid, ServingCityName and IsFiller are likewise never assigned on this type,
        /// so they read null, null and false.
        /// </summary>
        public Guid? ServingCityGuid { get; }

        public string ServingCityName { get; }

        public bool IsFiller { get; }

        /// <summary>
        /// StateAbbrCityName and CompanyNameAddress are recomputed from the current field values on
        /// every read through IDirectory, and both are excluded from JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string StateAbbrCityName { get { return ((IDirectory)this).StateAbbrCityName(); } }

        [Newtonsoft.Json.JsonIgnore]
        public string CompanyNameAddress { get { return ((IDirectory)this).CompanyNameAddress(); } }

        /// <summary>
        /// Unlike the computed properties above, MailingAddress is a get-only auto property with
        /// nothing assigning it, so it reads null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string MailingAddress { get; }

        /// <summary>
        /// Only InitializeForBookAsync writes this backing field. A null value means the sort name
        /// has not been computed yet.
        /// </summary>
        private string _sortName;
        /// <summary>
        /// There is no setter, and the assignment in InitializeForBookAsync writes the field
        /// directly, so it does not pass through SetProperty like the other fields.
        /// </summary>
        public string SortName { get { return _sortName; } }

        private double _latitude;
        public double Latitude { get { return _latitude; } set { SetProperty(ref _latitude, value); } }

        private double _longitude;
        public double Longitude { get { return _longitude; } set { SetProperty(ref _longitude, value); } }

        private DirectoryOptions _options;
        public DirectoryOptions Options { get { return _options; } set { SetProperty(ref _options, value); } }

        public INumberedObject Numbering { get; set; }

        private MarketSellerOptions _marketSellerOption;
        public MarketSellerOptions MarketSellerOption { get { return _marketSellerOption; } set { SetProperty(ref _marketSellerOption, value); } }

        private MarketBuyerOptions _marketBuyerOption;
        public MarketBuyerOptions MarketBuyerOption { get { return _marketBuyerOption; } set { SetProperty(ref _marketBuyerOption, value); } }

        /// <summary>
        /// This is set once in the constructor from the group and is read-only afterwards.
        /// </summary>
        private string _bookName;
        public string BookName { get { return _bookName; } }

        /// <summary>
        /// Computes SortName from the cache at most once per non-null result. Later calls do
        /// nothing, so SortName keeps its first computed value even if the card's fields change
        /// afterwards.
        /// </summary>
        public async Task InitializeForBookAsync(Cache cache)
        {
            // Only a null field triggers the lookup. If GetSortNameAsync returns null, the next
            // call looks it up again.
            if (_sortName == null)
            {
                // Because of ConfigureAwait(false), the assignment below may run on a thread-pool
                // thread instead of the caller's context.
                string sortName = await this.GetSortNameAsync(cache).ConfigureAwait(false);
                _sortName = sortName;
            }
        }
    }


    public static class GenericDirectoryExtensions
    {
        /// <summary>
        /// Copies the editable fields only. Group, Numbering, AdImage and the sort name are left
        /// unset. The group argument reaches the object only through the constructor's BookName.
        /// </summary>
        public static Directory ToGeneric(this IDirectory card, IDirectoryGroup group)
        {
            // The object initializer runs each setter after the constructor, so every copied value
            // goes through SetProperty.
            return new Directory(group)
            {
                RowId = card.RowId,
                GroupGuid = card.GroupGuid,
                CardName = card.CardName,
                Volume = card.Volume,
                Address1 = card.Address1,
                Address2 = card.Address2,
                CityGuid = card.CityGuid,
                CityName = card.CityName,
                StateGuid = card.StateGuid,
                StateName = card.StateName,
                StateAbbr = card.StateAbbr,
                PostalCode = card.PostalCode,
                County = card.County,
                CountryGuid = card.CountryGuid,
                CountryName = card.CountryName,
                ContactName = card.ContactName,
                Phone = card.Phone,
                AltPhone = card.AltPhone,
                MobilePhone = card.MobilePhone,
                Fax = card.Fax,
                Email = card.Email,
                Website = card.Website,
                Notes = card.Notes,
                BusinessTypeGuid = card.BusinessTypeGuid,
                BusinessTypeName = card.BusinessTypeName,
                SpecialRequirements = card.SpecialRequirements,
                ConsulateCountry = card.ConsulateCountry,
                AdHeight = card.AdHeight,
                AdWidth = card.AdWidth,
                Latitude = card.Latitude,
                Longitude = card.Longitude,
                MarketSellerOption = card.MarketSellerOption,
                MarketBuyerOption = card.MarketBuyerOption,
                Options = card.Options,
            };
        }
    }
}
