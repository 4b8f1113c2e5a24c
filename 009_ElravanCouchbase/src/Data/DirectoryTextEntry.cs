using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using System;

namespace Elravan.Couchbase.Data
{
    /// <summary>
    /// Maps a text entry with a header, contents and display order to and from a Couchbase Lite
    /// document. DirectoryId is the only field read with the Required variant, and DisplayOrder
    /// reads as 0 when absent. The two methods read and write the same four keys under their
    /// property names.
    /// </summary>
    public class DirectoryTextEntry : CouchbaseDocument, IDirectoryTextEntry
    {
        public DirectoryTextEntry()
            : base("DirectoryTextEntry")
        {
        }

        /// <summary>
        /// The Guid of the directory this entry belongs to, read with the Required variant in
        /// FromDocument.
        /// </summary>
        public Guid DirectoryId { get; set; }

        public string Header { get; set; }

        public string Contents { get; set; }

        public int DisplayOrder { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            if (doc is null)
                return;

            this.DirectoryId = doc.GetGuidRequired(nameof(this.DirectoryId));
            this.Header = doc.GetString(nameof(this.Header));
            this.Contents = doc.GetString(nameof(this.Contents));
            this.DisplayOrder = doc.GetInt(nameof(this.DisplayOrder));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.DirectoryId), this.DirectoryId);
            doc.SetString(nameof(this.Header), this.Header);
            doc.SetString(nameof(this.Contents), this.Contents);
            doc.SetInt(nameof(this.DisplayOrder), this.DisplayOrder);

            return doc;
        }
    }
}
