/*
 * Maps one postal code and its coordinates to a Couchbase Lite document built on
 * CouchbaseEBookDataDocument. The Id is made from the postal code, so each code has one document.
 * Latitude and longitude are stored as doubles.
 */
using DorvaLix.Couchbase;
using Couchbase.Lite;
using Elravan.API.Data;


namespace Elravan.Couchbase.Data
{
    public class ZipCode : CouchbaseEBookDataDocument, IZipCode
    {
        public ZipCode()
            : base("ZipCode")
        {
        }

        /// <summary>
        /// The Id is ZipCode~ followed by PostalCode, so it changes whenever PostalCode changes,
        /// and two objects with the same code share one document.
        /// </summary>
        public override string Id
        {
            get { return $"ZipCode~{this.PostalCode}"; }
        }

        public string PostalCode { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            this.PostalCode = doc.GetString(nameof(this.PostalCode));
            this.Latitude = doc.GetDouble(nameof(this.Latitude));
            this.Longitude = doc.GetDouble(nameof(this.Longitude));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetString(nameof(this.PostalCode), this.PostalCode);
            doc.SetDouble(nameof(this.Latitude), this.Latitude);
            doc.SetDouble(nameof(this.Longitude), this.Longitude);

            return doc;
        }
    }
}
