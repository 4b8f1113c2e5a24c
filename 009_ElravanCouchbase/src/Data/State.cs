using Newtonsoft.Json;
using Elravan.API.Data;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System;
using Couchbase.Lite;
using DorvaLix.Couchbase;

namespace Elravan.Couchbase.Data
{
    public class State : CouchbaseEBookDataDocument, IState
    {
		/// <summary>
		/// The lists are get-only and created once per instance, so loading and saving work on
		/// these same list objects rather than replacing them.
		/// </summary>
		public List<NumberedObject> Newspapers { get; } = new List<NumberedObject>();

		public List<NumberedObject> Airports { get; } = new List<NumberedObject>();

		public State()
            : base("State")
        { }

		/// <summary>
		/// The ID of the Country in which this state, province, or 'division' is located
		/// </summary>
		[Required(ErrorMessage = "A state must be within a country.")]
		public Guid CountryGuid { get; set; }

		/// <summary>
		/// Full name
		/// </summary>
		[Required(AllowEmptyStrings = false, ErrorMessage = "Please enter a state name.")]
		[StringLength(Length50)]
		public string StateName { get; set; }

		/// <summary>
		/// Abbreviation
		/// </summary>
		[StringLength(Length5)]
		public string StateAbbr { get; set; }

		[StringLength(Length750)]
		public string StateAssn { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            if (doc == null)
                return;

			CountryGuid = doc.GetGuidRequired("CountryGuid");
			StateName = doc.GetString("StateName");
			StateAbbr = doc.GetString("StateAbbr");
			StateAssn = doc.GetString("StateAssn");

			// Clearing first keeps a second FromDocument call on the same instance from appending
			// onto entries already loaded.
			Airports.Clear();
			Newspapers.Clear();

			doc.GetList(Airports, "Airports", database);
			doc.GetList(Newspapers, "Newspapers", database);
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            
			doc.SetGuid("CountryGuid", CountryGuid);
			doc.SetString("StateName", StateName);
			doc.SetString("StateAbbr", StateAbbr);
			doc.SetString("StateAssn", StateAssn);

			doc.SetList("Airports", Airports);
			doc.SetList("Newspapers", Newspapers);
			
            return doc;
        }
    }
}
