using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DorvaLix.Couchbase;
using Couchbase.Lite;
using Elravan.API.Data;

namespace Elravan.Couchbase.Data
{
	public class Airport : CouchbaseEBookDataDocument, IAirport
	{
		public Airport()
			: base("Airport")
		{ }

		[StringLength(Length50)]
		public string AirportName { get; set; }

		[StringLength(3)]
		public string CallLetters { get; set; }
		
		public Guid CountryGuid { get; set; }

		public Guid? StateGuid { get; set; }

		public List<Guid> OtherStates { get; } = new List<Guid>();

		public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			base.FromDocument(doc, database);
			// The base class gets the document first, even a null one; a null document then leaves
			// every field here unchanged.
			if (doc == null)
				return;

			AirportName = doc.GetString("AirportName");
			CallLetters = doc.GetString("CallLetters");
			CountryGuid = doc.GetGuidRequired("CountryGuid");
			StateGuid = doc.GetGuid("StateGuid");

			// The list is cleared before refilling, so a reload doesn't pile up entries. Null
			// items are skipped, but a string that is not a GUID makes Guid.Parse throw.
			OtherStates.Clear();
			var @array = doc.GetArray("OtherStates");
			if (@array != null)
			{
				for (int i = 0; i < @array.Count; i++)
				{
					var str = @array.GetString(i);
					if (str != null)
						OtherStates.Add(Guid.Parse(str));
				}
			}
		}

		public override MutableDocument ToDocument()
		{
			var doc = base.ToDocument();
			var os = new MutableArrayObject();
			foreach (var o in OtherStates)
				os.AddString(o.ToString());

			doc.SetString("AirportName", AirportName);
			doc.SetString("CallLetters", CallLetters);
			doc.SetString("CountryGuid", CountryGuid.ToString());
			doc.SetString("StateGuid", StateGuid?.ToString());
			doc.SetArray("OtherStates", os);

			return doc;
		}

	}
}
