/*
 * Maps a country to and from a Couchbase Lite document. Options is stored as an int flag set, and
 * IsDefault, CanHaveStates and the book header column count are derived from it. CountryCode is
 * kept as a nullable short but goes through the document's optional int accessors.
 */
using DorvaLix.Couchbase;
using Couchbase.Lite;
using System.ComponentModel.DataAnnotations;
using Elravan.API.Data;
using Newtonsoft.Json;

namespace Elravan.Couchbase.Data
{
	public class Country : CouchbaseEBookDataDocument, ICountry
	{
		public Country() : base("Country")
		{ }

		[Required(AllowEmptyStrings = false, ErrorMessage ="country name is required")]
		[StringLength(Length50)]
		public string CountryName { get; set; }

		[Required(AllowEmptyStrings = false, ErrorMessage = "Country abbreviation is required.")]
		[StringLength(4)]
		public string CountryAbbr { get; set; }

		public short? CountryCode { get; set; }

		[EnumDataType(typeof(CountryOptions))]
		public CountryOptions Options { get; set; }

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		[JsonIgnore]
		public bool IsDefault => (Options & CountryOptions.IsDefault) == CountryOptions.IsDefault;	
		
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		[JsonIgnore]
		public bool CanHaveStates => (Options & CountryOptions.CanHaveStates) == CountryOptions.CanHaveStates;

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		[JsonIgnore]
		public int BookHeaderColumnCount
		{
            // The header flags are checked in the order one, two, three, and the first one set
            // wins. So Options with both OneColumnHeader and ThreeColumnHeader gives 1, and with
            // none set the result is 0.
            get
            {
                if ((Options & CountryOptions.OneColumnHeader) == CountryOptions.OneColumnHeader)
                    return 1;

                if ((Options & CountryOptions.TwoColumnHeader) == CountryOptions.TwoColumnHeader)
                    return 2;

                if ((Options & CountryOptions.ThreeColumnHeader) == CountryOptions.ThreeColumnHeader)
                    return 3;

                return 0;
            }
        }

		
		public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			base.FromDocument(doc, database);
			if (doc == null)
				return;

			CountryName = doc.GetString("CountryName");
			CountryAbbr = doc.GetString("CountryAbbr");
			var cc = doc.GetIntOptional("CountryCode");
			// The cast to short? keeps a null code null. In an unchecked context, a stored value
			// outside the short range wraps, e.g. 40000 becomes -25536.
			CountryCode = cc == null ? null : (short?)cc;
			Options = (CountryOptions)doc.GetInt("Options");
		}

		public override MutableDocument ToDocument()
		{
			var md = base.ToDocument();
			md.SetString("CountryName", CountryName);
			md.SetString("CountryAbbr", CountryAbbr);
			md.SetIntOptional("CountryCode", CountryCode == null ? null : (int?)CountryCode);
			md.SetInt("Options", (int)Options);
			return md;
		}
	}
}
