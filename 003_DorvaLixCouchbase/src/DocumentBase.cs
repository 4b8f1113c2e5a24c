using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using Couchbase.Lite;
using DorvaLix.Core;
using Newtonsoft.Json;

namespace DorvaLix.Couchbase
{
	/// <summary>
	/// Base for stored documents; the document ID is made from Type and RowId.
	/// </summary>
	public class DocumentBase : BindableBase
	{
		protected DocumentBase(string type) 
		{
			Type = type;
		}

		public string Type { get; }

		/// <summary>
		/// Gets or sets the Local ID/RowId for the document.
		/// </summary>
		public virtual Guid RowId { get; set; }

		/// <summary>
		/// Gets or sets the channels that the row and every sub table data is authorized to use.
		/// </summary>
		public virtual string[] channels { get; set; }

		[NotMapped, JsonIgnore]
		public virtual string Id => $"{Type}~{RowId}";

		public virtual void FromDocument(IDictionaryObject doc, DatabaseBase database)
		{
			// A null source document starts a new record with a fresh RowId.
			if (doc == null)
			{
				RowId = Guid.NewGuid();
				return;
			}

			RowId = doc.GetGuidRequired(nameof(RowId));
		}

		public virtual MutableDocument ToDocument()
		{
			var doc = new MutableDocument(Id);

			doc.SetString(nameof(Type), Type);
			doc.SetString(nameof(RowId), RowId.ToString());
			// Channels are written only when not null; otherwise the document has no channels key.
			doc.SetChannels(channels);

			return doc;
		}

		public virtual void SaveRelations(DatabaseBase database)
		{
			
		}

		/// <summary>
		/// Returns true when deletion may proceed, that is, when nothing still uses the data.
		/// </summary>
		public virtual bool DeleteRelations(DatabaseBase database)
		{
			return IsInUse(database) == false;
		}

		/// <summary>
		/// Checks to see if the data references this path.
		/// </summary>
		/// <param name="database"></param>
		/// <returns>True indicates that the data still exists or refers to this path, preventing it from being deleted.</returns>
		public virtual bool IsInUse(DatabaseBase database)
		{
			return false;
		}
	}
}
