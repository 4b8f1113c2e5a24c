/*
 * Maps a business type to and from a Couchbase Lite document and, when loading, resolves the
 * business type named by SeeAlsoGuid into SeeAlso. FromDocumentAsync does the loading: it reads
 * SeeAlso from a Cache when one is given, and otherwise from a DatabaseEBook. The synchronous
 * FromDocument override blocks on it. Options is a flag set stored as an int, and the Is…
 * properties each test one bit of it.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using DorvaLix.Couchbase;
using Couchbase.Lite;
using DorvaLix.Core;
using Elravan.API.Data;
using Newtonsoft.Json;

namespace Elravan.Couchbase.Data
{
	public class BusinessType : CouchbaseDocument, IBusinessType
	{
		public BusinessType()
			: base("BusinessType")
		{
		}

		[StringLength(Length50)]
		public string Name { get; set; }

		[StringLength(Length50)]
		public string BookName { get; set; }

		[StringLength(Length30)]
		public string BookSubName { get; set; }

		/// <summary>
		/// Trailing whitespace is trimmed from both parts, then BookSubName is appended through
		/// AppendToken with a space separator. A null BookName starts an empty builder.
		/// </summary>
		[JsonIgnore]
		public string BookNameNoSpaces
		{
			get
			{
				var sb = new StringBuilder(BookName?.TrimEnd());
				sb.AppendToken(BookSubName?.TrimEnd(), ' ');
				return sb.ToString();
			}
		}

		public int DisplayOrder { get; set; }

		public Guid GroupGuid { get; set; }

		public Guid? SeeAlsoGuid { get; set; }

		[EnumDataType(typeof(BusinessTypeOptions))]
		public BusinessTypeOptions Options { get; set; }

		public IBusinessType SeeAlso { get; private set; }

		/// <summary>
		/// Each of these is true when its flag bit is set in Options, whatever other bits are also
		/// set.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool IsDefault => (Options & BusinessTypeOptions.IsDefault) == BusinessTypeOptions.IsDefault;

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool IsBuyersGuide => (Options & BusinessTypeOptions.BuyersGuide) == BusinessTypeOptions.BuyersGuide;

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool IsSeeAlso => (Options & BusinessTypeOptions.SeeAlso) == BusinessTypeOptions.SeeAlso;

		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public bool IsOrderStateCity => (Options & BusinessTypeOptions.OrderStateCity) == BusinessTypeOptions.OrderStateCity;

		public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			// The plain overload (used by Get/GetAsync) loads through FromDocumentAsync without a
			// cache, so SeeAlso resolves through the database.
			FromDocumentAsync(doc, database, null).GetAwaiter().GetResult();
		}

		public async Task FromDocumentAsync(IDictionaryObject doc, DatabaseBase database, Cache cache)
		{
			base.FromDocument(doc, database);
			if (doc == null)
				return;

			Name = doc.GetString("Name");
			BookName = doc.GetString("BookName");
			BookSubName = doc.GetString("BookSubName");
			DisplayOrder = doc.GetInt("DisplayOrder");
			GroupGuid = doc.GetGuidRequired("GroupGuid");
			SeeAlsoGuid = doc.GetGuid("SeeAlsoGuid");
			Options = (BusinessTypeOptions)doc.GetInt("Options");
			// SeeAlso is assigned only when SeeAlsoGuid has a value. With a cache, the cast throws
			// InvalidCastException if cache.BusinessTypes is not a CacheList<IBusinessType>.
			// Without a cache, a database that is not a DatabaseEBook leaves SeeAlso as it was.
			if (SeeAlsoGuid != null)
			{
				if (cache != null)
					SeeAlso = await ((CacheList<IBusinessType>)cache.BusinessTypes).GetAsync(SeeAlsoGuid).ConfigureAwait(false);
				else
				{
					var edb = database as DatabaseEBook;
					if (edb != null)
					{
						SeeAlso = await edb.GetBusinessTypeAsync(SeeAlsoGuid).ConfigureAwait(false);
					}
				}
			}
		}

		public override MutableDocument ToDocument()
		{
			// Only SeeAlsoGuid is written; the resolved SeeAlso object is not stored.
			var doc = base.ToDocument();
			doc.SetString("Name", Name);
			doc.SetString("BookName", BookName);
			doc.SetString("BookSubName", BookSubName);
			doc.SetInt("DisplayOrder", DisplayOrder);
			doc.SetString("GroupGuid", GroupGuid.ToString());
			doc.SetString("SeeAlsoGuid", SeeAlsoGuid?.ToString());
			doc.SetInt("Options", (int)Options);
			return doc;
		}
	}
}
