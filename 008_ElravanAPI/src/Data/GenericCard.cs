/*
 * Holds a card's identity, address, location and contact fields in one flat object that implements
 * ICard, which ToGeneric fills from any other card. Json.NET skips the Group and City objects, so
 * JSON output carries only their ids and names.
 */
using Newtonsoft.Json;
using System;

namespace Elravan.API.Data
{
    public class GenericCard : ICard, IDataObject
    {
        public Guid RowId { get; set; }
        public Guid GroupGuid { get; set; }

        /// <summary>
        /// GroupGuid carries this link in JSON instead.
        /// </summary>
        [JsonIgnore]
        public ICardGroup Group { get; set; }
        public string CardName { get; set; }
        public string Volume { get; set; }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public Guid? CityGuid { get; set; }
        public string CityName { get; set; }

        /// <summary>
        /// CityGuid and CityName carry this link in JSON instead.
        /// </summary>
        [JsonIgnore]
        public ICity City { get; set; }
        public Guid? StateGuid { get; set; }
        public string StateName { get; set; }
        public string StateAbbr { get; set; }
        public string PostalCode { get; set; }
        public Guid? CountryGuid { get; set; }
        public string CountryName { get; set; }

        public string ContactName { get; set; }
        public string Phone { get; set; }
        public string AltPhone { get; set; }
        public string MobilePhone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public string AddressFull { get; set; }
        public string CityNameStateAbbr { get; set; }
    }
}
