/*
 * Maps a city to and from a Couchbase Lite document. On load it also looks up the city's Country
 * and State objects, and SortName is built from their names. Loading must go through
 * FromDocumentAsync, because the three-argument FromDocument throws. Country and State come from
 * the Cache lists when a cache is passed and from the DatabaseEBook otherwise. If the database is
 * not a DatabaseEBook, they are not set.
 */
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Couchbase.Lite;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Threading.Tasks;

namespace Elravan.Couchbase.Data
{
	public class City : CouchbaseEBookDataDocument, ICity
	{
		public City()
			: base("City")
		{ }

		[StringLength(Length50)]
		[Required(AllowEmptyStrings = false, ErrorMessage = "Please enter a city name.")]
		public string Name { get; set; }

		public Guid CountryGuid { get; set; }

		public Guid? StateGuid { get; set; }

		[StringLength(Length50)]
		public string County { get; set; }

		[StringLength(Length20)]
		public string PostalCode { get; set; }

		[StringLength(10)]
		public string AreaCode { get; set; }

		public int? Population { get; set; }

		public string NewspaperNumbers { get; set; }

		public string AirportNumbers { get; set; }

		/// <summary>
		/// Caches SortName. FromDocumentAsync clears it on each load, so the next read rebuilds it
		/// from the new values.
		/// </summary>
		string _sortName;

		[JsonIgnore]
		public string SortName
		{
			get
			{
				if (_sortName == null)
				{
					// Joins country name, state name and city name with ';'. A city with no loaded
					// State puts "ZZZZZ" in the state slot, e.g. Country "Canada" with no State
					// gives "Canada", "ZZZZZ" and the city name.
					var sb = new StringBuilder();
					sb.Append(Country?.CountryName ?? string.Empty);
					sb.AppendToken(State?.StateName ?? "ZZZZZ", ';');
					sb.AppendToken(Name, ';');
					_sortName = sb.ToString();
				}
				return _sortName;
			}
		}

		[JsonIgnore]
		public IState State { get; set; }

		[JsonIgnore]
		public ICountry Country { get; set; }

		public void FromDocument(IDictionaryObject doc, DatabaseBase database, Cache cache)
		{
			throw new NotSupportedException("Call FromDocumentAsync instead");
		}

		public async Task FromDocumentAsync(IDictionaryObject doc, DatabaseBase database, Cache cache)
		{
			base.FromDocument(doc, database);
			if (doc == null)
				return;

			_sortName = null;
			Name = doc.GetString("Name");
			CountryGuid = doc.GetGuidRequired("CountryGuid");
			StateGuid = doc.GetGuid("StateGuid");
			County = doc.GetString("County");
			PostalCode = doc.GetString("PostalCode");
			AreaCode = doc.GetString("AreaCode");
			Population = doc.GetIntOptional("Population");
			NewspaperNumbers = doc.GetString("NewspaperNumbers");
			AirportNumbers = doc.GetString("AirportNumbers");

			var ebook = database as DatabaseEBook;
			if (ebook != null)
			{
				if (cache != null)
				{
					Country = await ((CacheList<ICountry>)cache.Countries).GetAsync(CountryGuid).ConfigureAwait(false);
					State = await ((CacheList<IState>)cache.States).GetAsync(StateGuid).ConfigureAwait(false);
				}
				else
				{
					Country = await ebook.GetCountryAsync(CountryGuid).ConfigureAwait(false);
					State = await ebook.GetStateAsync(StateGuid).ConfigureAwait(false);
				}
			}
		}

		public override MutableDocument ToDocument()
		{
			var md = base.ToDocument();
			md.SetString("Name", Name);
			// Unlike Airport, the GUIDs are written with SetGuid and Population with
			// SetIntOptional.
			md.SetGuid("CountryGuid", CountryGuid);
			md.SetGuid("StateGuid", StateGuid);
			md.SetString("AreaCode", AreaCode);
			md.SetString("County", County);
			md.SetString("PostalCode", PostalCode);
			md.SetIntOptional("Population", Population);
			md.SetString("NewspaperNumbers", NewspaperNumbers);
			md.SetString("AirportNumbers", AirportNumbers);
			return md;
		}
	}
}
