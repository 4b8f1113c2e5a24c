using Couchbase.Lite;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace Elravan.Couchbase.Data
{
	[Description("My Cards")]
	public class UserCard : CouchbaseDocumentCreateModify, IUserCard
    {
		public UserCard()
            : base("UserCard")
        { }

		public Guid? ElravanGuid { get; set; }

        public Guid OwnerFirmGuid { get; set; }

		[Required(ErrorMessage = "This card must be in a group.")]
		public Guid GroupGuid { get; set; }
		/// <summary>
		/// Only GroupGuid is persisted; FromDocument does not fill this reference, so it stays null
		/// after loading until something assigns it.
		/// </summary>
		[NotMapped, JsonIgnore]
		public ICardGroup Group { get; set; }

		[Required(AllowEmptyStrings = false, ErrorMessage = "Card name is required.")]
		[StringLength(Length100)]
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
		public ICity City { get; set; }

		public Guid? StateGuid { get; set; }

		[StringLength(Length50)]
		public string StateName { get; set; }

		[StringLength(Length5)]
		public string StateAbbr { get; set; }

		[StringLength(Length20)]
		public string PostalCode { get; set; }

		public Guid? CountryGuid { get; set; }

		[StringLength(Length50)]
		public string CountryName { get; set; }
		
		[StringLength(Length100)]
		public string ContactName { get; set; }
		[StringLength(Length30)]
		public string Phone { get; set; }
		[StringLength(Length30)]
		public string AltPhone { get; set; }
		[StringLength(Length30)]
		public string MobilePhone { get; set; }
		[StringLength(Length30)]
		public string Fax { get; set; }

		[StringLength(Length100), EmailAddress]
		public string Email { get; set; }

		[StringLength(Length100), Url]
		public string Website { get; set; }

		public string Notes { get; set; }

		[NotMapped]
		public string AddressFull
		{
			get
			{
				// Builds the city, state, postal and country line first. The country is left out
				// when it equals "USA" by object.Equals, which is case-sensitive and accepts null.
				StringBuilder sb = new StringBuilder(CityNameStateAbbr ?? string.Empty);

                sb.AppendToken(PostalCode, ' ');

                if (object.Equals(CountryName, "USA") == false)
                    sb.AppendToken(CountryName, ' ');

                // The street block starts with Address1, or empty when it is null, then Address2
                // and the city line are each passed to AppendToken with a newline as the
                // separator.
                StringBuilder streetAddress = new StringBuilder();
				streetAddress.Append(Address1 ?? string.Empty);
				streetAddress.AppendToken(Address2, Environment.NewLine);
				streetAddress.AppendToken(sb.ToString(), Environment.NewLine);

				return streetAddress.ToString();
			}
		}

		[NotMapped]
		public string CityNameStateAbbr
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (!string.IsNullOrWhiteSpace(CityName))
				{
					sb.Append(CityName);
				}
				// The abbreviation is preferred over the full name. The ?? operator tests only for
				// null, so StateAbbr "" with StateName "Ohio" passes "" rather than "Ohio".
				sb.AppendToken(StateAbbr ?? StateName, ", ");
				return sb.ToString();
			}
		}
		
        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            if (doc == null)
                return;

            ElravanGuid = doc.GetGuid("ElravanGuid");
            // OwnerFirmGuid and GroupGuid use the required getter because their properties are
            // non-nullable; the other guids may load as null.
            OwnerFirmGuid = doc.GetGuidRequired("OwnerFirmGuid");
			GroupGuid = doc.GetGuidRequired("GroupGuid");
			CardName = doc.GetString("CardName");
			Volume = doc.GetString("Volume");
			Address1 = doc.GetString("Address1");
			Address2 = doc.GetString("Address2");
			CityGuid = doc.GetGuid("CityGuid");
			CityName = doc.GetString("CityName");
			StateGuid = doc.GetGuid("StateGuid");
			StateName = doc.GetString("StateName");
			StateAbbr = doc.GetString("StateAbbr");
			PostalCode = doc.GetString("PostalCode");
			CountryGuid = doc.GetGuid("CountryGuid");
			CountryName = doc.GetString("CountryName");
			ContactName = doc.GetString("ContactName");
			Phone = doc.GetString("Phone");
			AltPhone = doc.GetString("AltPhone");
			MobilePhone = doc.GetString("MobilePhone");
			Fax = doc.GetString("Fax");
			Email = doc.GetString("Email");
			Website = doc.GetString("Website");
			Notes = doc.GetString("Notes");
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            
			doc.SetGuid("ElravanGuid", ElravanGuid);
			doc.SetGuid("OwnerFirmGuid", OwnerFirmGuid);
			doc.SetGuid("GroupGuid", GroupGuid);
			doc.SetString("CardName", CardName);
			doc.SetString("Volume", Volume);
			doc.SetString("Address1", Address1);
			doc.SetString("Address2", Address2);
			doc.SetGuid("CityGuid", CityGuid);
			doc.SetString("CityName", CityName);
			doc.SetGuid("StateGuid", StateGuid);
			doc.SetString("StateName", StateName);
			doc.SetString("StateAbbr", StateAbbr);
			doc.SetString("PostalCode", PostalCode);
			doc.SetGuid("CountryGuid", CountryGuid);
			doc.SetString("CountryName", CountryName);
			doc.SetString("ContactName", ContactName);
			doc.SetString("Phone", Phone);
			doc.SetString("AltPhone", AltPhone);
			doc.SetString("MobilePhone", MobilePhone);
			doc.SetString("Fax", Fax);
			doc.SetString("Email", Email);
			doc.SetString("Website", Website);
			doc.SetString("Notes", Notes);
			// Channels are set from the owner firm on every save, so the document's replication
			// scope follows the current OwnerFirmGuid.
			doc.SetChannels(this.OwnerFirmGuid.ToChannel());
			
            return doc;
        }
    }

	public class UserCardGroup : CouchbaseDocumentCreateModify, IUserCardGroup
    {
		public UserCardGroup()
            : base("UserCardGroup")
        { }

		public string GroupName { get; set; }

		public int DisplayOrder { get; set; }

		public bool IsActive { get; set; }

		public Colors Color { get; set; }

        public Guid OwnerFirmGuid { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            if (doc == null)
                return;

			GroupName = doc.GetString("GroupName");
			DisplayOrder = doc.GetInt("DisplayOrder");
			IsActive = doc.GetBoolean("IsActive");
			// Color is stored as its integer value, so the numbering of Colors members must stay
			// stable for saved groups to read back the same color.
			Color = (Colors)doc.GetInt("Color");
			OwnerFirmGuid = doc.GetGuidRequired("OwnerFirmGuid");
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

			doc.SetString("GroupName", GroupName);
			doc.SetInt("DisplayOrder", DisplayOrder);
			doc.SetBoolean("IsActive", IsActive);
			doc.SetInt("Color", (int)Color);
			doc.SetGuid("OwnerFirmGuid", OwnerFirmGuid);
			doc.SetChannels(this.OwnerFirmGuid.ToChannel());
            return doc;
        }
    }

	public class UserCardGrouping : CouchbaseDocumentCreateModify, IUserCardGrouping
    {
		public UserCardGrouping()
            : base("UserCardGrouping")
        { }

		/// <summary>
		/// The Id is composed from owner, group and card, so the same card in the same group under
		/// the same owner always maps to one document; IsUserCard is not part of it.
		/// </summary>
		public override string Id => $"UserCardGrouping~{OwnerFirmGuid}~{GroupGuid}~{CardGuid}";

		public Guid CardGuid { get; set; }
		public bool IsUserCard { get; set; }

		public Guid GroupGuid { get; set; }

		public Guid OwnerFirmGuid { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
			CardGuid = doc.GetGuidRequired("CardGuid");
			IsUserCard = doc.GetBoolean("IsUserCard");
			GroupGuid = doc.GetGuidRequired("GroupGuid");
			OwnerFirmGuid = doc.GetGuidRequired("OwnerFirmGuid");
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

			doc.SetGuid("CardGuid", CardGuid);
			doc.SetBoolean("IsUserCard", IsUserCard);
			doc.SetGuid("GroupGuid", GroupGuid);
			doc.SetGuid("OwnerFirmGuid", OwnerFirmGuid);
			doc.SetChannels(this.OwnerFirmGuid.ToChannel());
            return doc;
        }
    }
}
