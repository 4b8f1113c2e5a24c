using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using Elravan.API.EBook;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Threading.Tasks;

namespace Elravan.Couchbase.Data
{
    public class Directory : CouchbaseEBookDataDocument, IDirectory
    {
        public List<DirectoryTextEntry> TextEntries { get; } = new List<DirectoryTextEntry>();

        public Directory()
            : base("Directory")
        {
        }

        [NotMapped]
        [JsonIgnore]
        public Guid? ElravanGuid
        {
            // RowId is a non-nullable Guid, so this getter never returns null.
            get => RowId;
            set
            {
                // Assigning null is ignored and RowId keeps its previous value, because RowId
                // cannot hold null.
                if (value.HasValue)
                    this.RowId = value.Value;
            }
        }

        [Required(ErrorMessage = "This card must be in a group.")]
        public Guid GroupGuid { get; set; }

        /// <summary>
        /// Not stored; InitializeForBookAsync casts it to IDirectoryGroup, so it must be set to
        /// such a group first or GetBookName receives null.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public ICardGroup Group { get; set; }

        [StringLength(200)]
        public string CardName { get; set; }

        [StringLength(Length5)]
        public string Volume { get; set; }

        [StringLength(Length100)]
        public string Address1 { get; set; }

        [StringLength(Length100)]
        public string Address2 { get; set; }

        public Guid? CityGuid { get; set; }

        [StringLength(Length50)]
        public string CityName { get; set; }

        [NotMapped]
        [JsonIgnore]
        public ICity City { get; set; }

        public virtual Guid? StateGuid { get; set; }

        [StringLength(Length50)]
        public virtual string StateName { get; set; }

        [StringLength(Length5)]
        public string StateAbbr { get; set; }

        [StringLength(Length20)]
        public string PostalCode { get; set; }

        [StringLength(Length100)]
        public string County { get; set; }

        public Guid? CountryGuid { get; set; }

        [StringLength(Length50)]
        public string CountryName { get; set; }

        /// <summary>
        /// Casting to IDirectory makes the call resolve to the AddressFull() method of the
        /// interface rather than to this property of the same name; the next two properties use the
        /// same pattern.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public virtual string AddressFull => ((IDirectory)this).AddressFull();

        [NotMapped]
        [JsonIgnore]
        public virtual string CityNameStateAbbr => ((ICard)this).CityNameStateAbbr();

        [NotMapped]
        [JsonIgnore]
        public virtual string CompanyNameAddress => ((IDirectory)this).CompanyNameAddress();

        [StringLength(Length100)]
        public virtual string ContactName { get; set; }

        [StringLength(Length30)]
        public virtual string Phone { get; set; }

        [StringLength(Length30)]
        public virtual string AltPhone { get; set; }

        [StringLength(Length30)]
        public virtual string MobilePhone { get; set; }

        [StringLength(Length30)]
        public virtual string Fax { get; set; }

        [StringLength(Length100)]
        [EmailAddress]
        public virtual string Email { get; set; }

        [StringLength(Length100)]
        [Url]
        public virtual string Website { get; set; }

        public string Notes { get; set; }

        public Guid? ServingCityGuid { get; set; }

        [StringLength(Length100)]
        public string ServingCityName { get; set; }

        public Guid? BusinessTypeGuid { get; set; }

        [StringLength(Length100)]
        public string BusinessTypeName { get; set; }

        [StringLength(Length100)]
        public string SpecialRequirements { get; set; }

        [StringLength(Length50)]
        public string ConsulateCountry { get; set; }

        [EnumDataType(typeof(AdWidths))]
        public AdWidths AdWidth { get; set; }

        public float AdHeight { get; set; }

        /// <summary>
        /// Computed from DirectoryExtensions.HasAd on each read and never stored.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public virtual string AdFilename => DirectoryExtensions.HasAd(this).ToString();

        [NotMapped]
        [JsonIgnore]
        public string StateAbbrCityName => ((ICard)this).StateAbbrCityName();

        /// <summary>
        /// Set only by InitializeForBookAsync and not stored in the document, so after FromDocument
        /// it is null until that method runs.
        /// </summary>
        string _sortName;
        public string SortName => this._sortName;

        string _bookName;
        public string BookName => this._bookName;

        public string MailingAddress { get; set; }

        public string BookVolume { get; set; }

        public string AdEmails { get; set; }
        public string AdWebsites { get; set; }
        /// <summary>
        /// Not read or written here; the image is kept in a separate DirectoryAd document that
        /// shares this listing's RowId.
        /// </summary>
        public DirectoryAd AdImage { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        [NotMapped]
        [JsonIgnore]
        public INumberedObject Numbering { get; set; }

        public API.Data.User.MarketSellerOptions MarketSellerOption { get; set; }

        public API.Data.User.MarketBuyerOptions MarketBuyerOption { get; set; }

        public DirectoryOptions Options { get; set; }


        /// <summary>
        /// Keys are the nameof strings, so renaming a property changes its stored key and that
        /// field no longer loads from existing documents.
        /// </summary>
        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            // The base call comes before this check, so the base class handles a null document
            // itself and only the fields below are skipped.
            if (doc is null)
                return;

            // GroupGuid is read with the Required variant because it is non-nullable, while the
            // other Guid fields use GetGuid and are nullable.
            this.GroupGuid = doc.GetGuidRequired(nameof(this.GroupGuid));
            this.CardName = doc.GetString(nameof(this.CardName));
            this.Volume = doc.GetString(nameof(this.Volume));
            this.Address1 = doc.GetString(nameof(this.Address1));
            this.Address2 = doc.GetString(nameof(this.Address2));
            this.CityGuid = doc.GetGuid(nameof(this.CityGuid));
            this.CityName = doc.GetString(nameof(this.CityName));
            this.StateGuid = doc.GetGuid(nameof(this.StateGuid));
            this.StateName = doc.GetString(nameof(this.StateName));
            this.StateAbbr = doc.GetString(nameof(this.StateAbbr));
            this.PostalCode = doc.GetString(nameof(this.PostalCode));
            this.County = doc.GetString(nameof(this.County));
            this.CountryGuid = doc.GetGuid(nameof(this.CountryGuid));
            this.CountryName = doc.GetString(nameof(this.CountryName));
            this.ContactName = doc.GetString(nameof(this.ContactName));
            this.Phone = doc.GetString(nameof(this.Phone));
            this.AltPhone = doc.GetString(nameof(this.AltPhone));
            this.MobilePhone = doc.GetString(nameof(this.MobilePhone));
            this.Fax = doc.GetString(nameof(this.Fax));
            this.Email = doc.GetString(nameof(this.Email));
            this.Website = doc.GetString(nameof(this.Website));
            this.Notes = doc.GetString(nameof(this.Notes));
            this.ServingCityGuid = doc.GetGuid(nameof(this.ServingCityGuid));
            this.ServingCityName = doc.GetString(nameof(this.ServingCityName));
            this.BusinessTypeGuid = doc.GetGuid(nameof(this.BusinessTypeGuid));
            this.BusinessTypeName = doc.GetString(nameof(this.BusinessTypeName));
            this.SpecialRequirements = doc.GetString(nameof(this.SpecialRequirements));
            this.ConsulateCountry = doc.GetString(nameof(this.ConsulateCountry));
            // The stored int is cast back without a range check, so a value with no named member
            // is kept as that number; Couchbase Lite's GetInt returns 0 for a missing key.
            this.AdWidth = (AdWidths)doc.GetInt(nameof(this.AdWidth));
            this.AdHeight = doc.GetFloat(nameof(this.AdHeight));
            this.MailingAddress = doc.GetString(nameof(this.MailingAddress));
            this.BookVolume = doc.GetString(nameof(this.BookVolume));
            this.AdEmails = doc.GetString(nameof(this.AdEmails));
            this.AdWebsites = doc.GetString(nameof(this.AdWebsites));
            this.Latitude = doc.GetDouble(nameof(this.Latitude));
            this.Longitude = doc.GetDouble(nameof(this.Longitude));
            this.Options = (DirectoryOptions)doc.GetInt(nameof(this.Options));
            this.MarketSellerOption = (API.Data.User.MarketSellerOptions)doc.GetInt(nameof(this.MarketSellerOption));
            this.MarketBuyerOption = (API.Data.User.MarketBuyerOptions)doc.GetInt(nameof(this.MarketBuyerOption));
        }

        /// <summary>
        /// Writes each key that FromDocument reads, in the same order; a new persisted property
        /// must be added to both methods or it is lost on a round trip.
        /// </summary>
        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.GroupGuid), this.GroupGuid);
            doc.SetString(nameof(this.CardName), this.CardName);
            doc.SetString(nameof(this.Volume), this.Volume);
            doc.SetString(nameof(this.Address1), this.Address1);
            doc.SetString(nameof(this.Address2), this.Address2);
            doc.SetGuid(nameof(this.CityGuid), this.CityGuid);
            doc.SetString(nameof(this.CityName), this.CityName);
            doc.SetGuid(nameof(this.StateGuid), this.StateGuid);
            doc.SetString(nameof(this.StateName), this.StateName);
            doc.SetString(nameof(this.StateAbbr), this.StateAbbr);
            doc.SetString(nameof(this.PostalCode), this.PostalCode);
            doc.SetString(nameof(this.County), this.County);
            doc.SetGuid(nameof(this.CountryGuid), this.CountryGuid);
            doc.SetString(nameof(this.CountryName), this.CountryName);
            doc.SetString(nameof(this.ContactName), this.ContactName);
            doc.SetString(nameof(this.Phone), this.Phone);
            doc.SetString(nameof(this.AltPhone), this.AltPhone);
            doc.SetString(nameof(this.MobilePhone), this.MobilePhone);
            doc.SetString(nameof(this.Fax), this.Fax);
            doc.SetString(nameof(this.Email), this.Email);
            doc.SetString(nameof(this.Website), this.Website);
            doc.SetString(nameof(this.Notes), this.Notes);
            doc.SetGuid(nameof(this.ServingCityGuid), this.ServingCityGuid);
            doc.SetString(nameof(this.ServingCityName), this.ServingCityName);
            doc.SetGuid(nameof(this.BusinessTypeGuid), this.BusinessTypeGuid);
            doc.SetString(nameof(this.BusinessTypeName), this.BusinessTypeName);
            doc.SetString(nameof(this.SpecialRequirements), this.SpecialRequirements);
            doc.SetString(nameof(this.ConsulateCountry), this.ConsulateCountry);
            // Enums are written as their int values, so reordering or renumbering enum members
            // changes the meaning of stored documents.
            doc.SetInt(nameof(this.AdWidth), (int)this.AdWidth);
            doc.SetFloat(nameof(this.AdHeight), this.AdHeight);
            doc.SetString(nameof(this.MailingAddress), this.MailingAddress);
            doc.SetString(nameof(this.BookVolume), this.BookVolume);
            doc.SetString(nameof(this.AdEmails), this.AdEmails);
            doc.SetString(nameof(this.AdWebsites), this.AdWebsites);
            doc.SetDouble(nameof(this.Latitude), this.Latitude);
            doc.SetDouble(nameof(this.Longitude), this.Longitude);
            doc.SetInt(nameof(this.Options), (int)this.Options);
            doc.SetInt(nameof(this.MarketSellerOption), (int)this.MarketSellerOption);
            doc.SetInt(nameof(this.MarketBuyerOption), (int)this.MarketBuyerOption);

            return doc;
        }

        /// <summary>
        /// Each name is computed only while it is still null, so repeated calls do no extra work,
        /// and a call after a null result tries again.
        /// </summary>
        public async Task InitializeForBookAsync(Cache cache)
        {
            if (this._sortName == null)
                this._sortName = await this.GetSortNameAsync(cache);

            // Group must be set before this runs; if it is not an IDirectoryGroup, the as cast
            // passes null to GetBookName.
            if (this._bookName == null)
                this._bookName = this.GetBookName(Group as IDirectoryGroup);
        }
    }
}
