using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;

namespace Elravan.Couchbase.Data
{
    public class DirectoryAd : CouchbaseDocumentCreateModifyOwned<Directory>
    {
        public DirectoryAd(Directory owner)
            :base(owner, "DirectoryAd")
        {
            // Copying the owner's RowId makes Id equal "DirectoryAd~" plus the listing's id; owner
            // must not be null here, because this line dereferences it.
            this.RowId = owner.RowId;
        }

        /// <summary>
        /// Used when loading from the database, where FromDocument supplies RowId afterwards.
        /// </summary>
        public DirectoryAd()
            :base(default, "DirectoryAd")
        {
        }

        public override string Id => $"{nameof(DirectoryAd)}~{RowId}";

        [JsonIgnore]
        public byte[] Image { get; set; }


        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            // The image is read from the "blob_/Image" entry under "_attachments" when there is
            // one, else from the Image blob that ToDocument writes.
            if (doc.Contains("_attachments"))
            {
                var attachments = doc.GetDictionary("_attachments");
                if(attachments != null)
                {
                    this.Image = attachments.GetBlob("blob_/Image")?.Content;
                }
            }
            else
                this.Image = doc.GetBlob(nameof(this.Image))?.Content;
        }


        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            doc.SetImage(nameof(this.Image), this.Image, "image/png");
            doc.SetChannels("ads");
            return doc;
        }
    }
}
