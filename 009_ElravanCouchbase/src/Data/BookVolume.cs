/*
 * Maps a book volume to and from a Couchbase Lite document: its Volume string, one required start
 * date, three optional dates and a lock flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DorvaLix.Couchbase;
using Couchbase.Lite;
using Elravan.API.Data;

namespace Elravan.Couchbase.Data
{
	public class BookVolume : DocumentBase, IBookVolume
	{
		public BookVolume()
			: base("BookVolume")
		{ }

		/// <summary>
		/// Id is derived, not stored: it is Type and Volume joined by "~", so instances with the
		/// same Type and Volume share one Id.
		/// </summary>
		public override string Id => Type + "~" + Volume;
		public string Volume { get; set; }
		public DateTimeOffset StartDate { get; set; }
		public DateTimeOffset? EndDate { get; set; }
		public DateTimeOffset? AgentStartDate { get; set; }
		public DateTimeOffset? AgentEndDate { get; set; }
		public bool IsLocked { get; set; }

		public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			base.FromDocument(doc, database);

			Volume = doc.GetString("Volume");
			// StartDate uses GetDate, while the three nullable dates use GetDateOptional to match
			// their property types.
			StartDate = doc.GetDate("StartDate");
			EndDate = doc.GetDateOptional("EndDate");
			AgentStartDate = doc.GetDateOptional("AgentStartDate");
			AgentEndDate = doc.GetDateOptional("AgentEndDate");
			IsLocked = doc.GetBoolean("IsLocked");
		}

		public override MutableDocument ToDocument()
		{
			var doc = base.ToDocument();
			doc.SetString("Volume", Volume);
			doc.SetDate("StartDate", StartDate);
			doc.SetDate("EndDate", EndDate);
			doc.SetDate("AgentStartDate", AgentStartDate);
			doc.SetDate("AgentEndDate", AgentEndDate);
			doc.SetBoolean("IsLocked", IsLocked);
			return doc;
		}

	}
}
