/*
 * Maps a message to a Couchbase Lite document, with optional start and end dates, Markdown text,
 * an importance, an area and a version string. It derives from CouchbaseDocument rather than the
 * create/modify base, and sets no channel here, unlike the accounting types.
 */
using DorvaLix.Couchbase;
using Elravan.API.Data.Communication;
using System;

namespace Elravan.Couchbase.Communication
{
    public class Message : CouchbaseDocument, IMessage
    {
        public Message()
            : base("Message")
        {
        }

        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }

        public string Markdown { get; set; }

        public MessageImportances Importance { get; set; }

        public MessageAreas Area { get; set; }

        public string Version { get; set; }

        public override void FromDocument(global::Couchbase.Lite.IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            // Both dates are nullable properties but are read with GetDate rather than
            // GetDateOptional, the getter Payment uses for its nullable date.
            this.StartDate = doc.GetDate(nameof(this.StartDate));
            this.EndDate = doc.GetDate(nameof(this.EndDate));
            this.Markdown = doc.GetString(nameof(this.Markdown));
            this.Importance = (MessageImportances)doc.GetInt(nameof(this.Importance));
            this.Area = (MessageAreas)doc.GetInt(nameof(this.Area));
            this.Version = doc.GetString(nameof(this.Version));
        }

        public override global::Couchbase.Lite.MutableDocument ToDocument()
        {
            global::Couchbase.Lite.MutableDocument doc = base.ToDocument();

            doc.SetDate(nameof(this.StartDate), this.StartDate);
            doc.SetDate(nameof(this.EndDate), this.EndDate);
            doc.SetString(nameof(this.Markdown), this.Markdown);
            doc.SetInt(nameof(this.Importance), (int)this.Importance);
            doc.SetInt(nameof(this.Area), (int)this.Area);
            doc.SetString(nameof(this.Version), this.Version);

            return doc;
        }
    }
}
