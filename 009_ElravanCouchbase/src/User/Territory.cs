using Couchbase.Lite;
using Newtonsoft.Json;
using Elravan.API.Converters;
using Elravan.API.Data.User;
using DorvaLix.Couchbase;

namespace Elravan.Couchbase.User
{
	public class Territory : CouchbaseDocument, ITerritory
	{
		#region Constructors

		public Territory() : base("Territory")
		{
			TerritoryType = TerritoryTypes.NotSet;
		}

		#endregion

		#region Public properties

		[JsonConverter(typeof(TerritoryTypesConverter))]
		public TerritoryTypes TerritoryType { get; set; }

		#endregion

		#region Conversion

		public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			string code;

			base.FromDocument(doc, database);

			code = doc.GetString("TerritoryType");
			// Only a string of exactly one character is read back; null, empty or longer values
			// leave the NotSet default set in the constructor.
			if (code?.Length == 1)
				this.TerritoryType = (TerritoryTypes)((byte)code[0]);
		}

		public override MutableDocument ToDocument()
		{
			var result = base.ToDocument();

			result.SetString("TerritoryType", ((char)TerritoryType).ToString());

			return result;
		}

		#endregion
	}
}
