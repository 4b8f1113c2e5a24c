using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;

namespace Elravan.Couchbase.Data
{
    public class DirectoryVolume 
        : CouchbaseDocumentCreateModifyOwned<Directory>, IDirectoryVolume
    {
        public DirectoryVolume(Directory owner)
            : base(owner, "DirectoryVolume")
        {
            // With a null owner, ListingId stays at its default and channels are not set.
            if(owner != null)
                this.ListingId = owner.RowId;
        }

        public DirectoryVolume(Guid listingId)
            : base(default, "DirectoryVolume")
        {
            this.ListingId = listingId;
        }

        public DirectoryVolume()
            : base(default, "DirectoryVolume")
        {
        }

        public override string Id => $"{nameof(DirectoryVolume)}~{ListingId}~{Volume}";

        /// <summary>
        /// Hidden from JSON because ListingId exposes the same value.
        /// </summary>
        [JsonIgnore]
        public override Guid RowId { get; set; }

        public Guid ListingId
        {
            get => RowId;
            set
            {
                RowId = value;
                // Assigning RowId directly skips this line, so ListingId should be used whenever
                // channels need to follow the listing.
                channels = new[] { value.ToChannel() };
            }
        }

        public string Volume { get; set; }

        public int Quantity { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            // Uses DocumentHelpers.BaseFromDocument in place of base.FromDocument and does not
            // check doc for null before reading fields.
            DocumentHelpers.BaseFromDocument(this, doc);

            // Going through the ListingId setter also restores channels from the stored id.
            this.ListingId = doc.GetGuidRequired(nameof(this.ListingId));
            this.Volume = doc.GetString(nameof(this.Volume));
            this.Quantity = doc.GetInt(nameof(this.Quantity));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetGuid(nameof(this.ListingId), this.ListingId);
            doc.SetString(nameof(this.Volume), this.Volume);
            doc.SetInt(nameof(this.Quantity), this.Quantity);
            doc.SetChannels(this.ListingId.ToChannel());

            return doc;
        }
    }
}
