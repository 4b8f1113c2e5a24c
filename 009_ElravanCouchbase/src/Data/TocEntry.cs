using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elravan.Couchbase.Data
{
    public class TocEntry : CouchbaseEBookDataDocument, ITocEntry
    {
		public TocEntry()
            : base("TocEntry")
        { }

		[EnumDataType(typeof(TocEntryTypes))]
		public TocEntryTypes EntryType { get; set; }

		public string Section { get; set; }

		public string Name { get; set; }

		public string SubName { get; set; }

		public int DisplayOrder { get; set; }
		
		public byte[] Contents { get; set; }

		[NotMapped]
		[JsonIgnore]
		public string DisplayName => string.IsNullOrWhiteSpace(SubName) ? Name : $"{Name} - {SubName}";

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            if (doc == null)
                return;

			// The entry type is stored as its integer value, so renumbering TocEntryTypes members
			// changes how saved entries read back.
			EntryType = (TocEntryTypes)doc.GetInt("EntryType");
			Section = doc.GetString("Section");
			Name = doc.GetString("Name");
			SubName = doc.GetString("SubName");
			DisplayOrder = doc.GetInt("DisplayOrder");

			// Contents comes from the attachment when there is one, else from the Contents blob
			// that ToDocument writes.
			if (doc.Contains("_attachments"))
            {
                var attachments = doc.GetDictionary("_attachments");

                // If _attachments is present but GetDictionary yields null, Contents keeps its
                // previous value and the Contents blob is not tried.
                if (attachments != null)
                {
                    Contents = attachments.GetBlob("blob_/Contents")?.Content;
                }
            }
            else
                Contents = doc.GetBlob("Contents")?.Content;
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            
			doc.SetInt("EntryType", (int)EntryType);
			doc.SetString("Section", Section);
			doc.SetString("Name", Name);
			doc.SetString("SubName", SubName);
			doc.SetInt("DisplayOrder", DisplayOrder);
			
			doc.SetPDF("Contents", Contents);

            return doc;
        }
	}
}
