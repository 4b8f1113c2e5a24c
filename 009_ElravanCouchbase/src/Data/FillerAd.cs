using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Elravan.Couchbase.Data
{
    public class FillerAd : CouchbaseDocument, IFillerAd
    {
        public FillerAd()
            : base("FillerAd")
        {
        }

        public string Key { get; set; }

        [EnumDataType(typeof(AdWidths))]
        public AdWidths Width { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "Name is required")]
        public string Name { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// A null Key gives the Id "FillerAd~", so ads without a key share one document id.
        /// </summary>
        public override string Id => $"{nameof(FillerAd)}~{Key}";

        public byte[] Image { get; set; }

        [NotMapped]
        [JsonIgnore]
        public object LastPage { get; set; }

        public string StatusMessage { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            if (doc is null)
                return;

            this.Key = doc.GetString(nameof(this.Key));
            // The stored int is cast back to AdWidths without a range check.
            this.Width = (AdWidths)doc.GetInt(nameof(this.Width));
            this.Name = doc.GetString(nameof(this.Name));
            this.Height = doc.GetFloat(nameof(this.Height));
            this.StatusMessage = doc.GetString(nameof(this.StatusMessage));
            if (doc.Contains("_attachments"))
            {
                var attachments = doc.GetDictionary("_attachments");
                if(attachments != null)
                    this.Image = attachments.GetBlob("blob_/Image")?.Content;
            }
            else
                this.Image = doc.GetBlob(nameof(this.Image))?.Content;
        }

        /// <summary>
        /// Image is not among the fields written here; only Key, Width, Name, Height and
        /// StatusMessage are set.
        /// </summary>
        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetString(nameof(this.Key), this.Key);
            doc.SetInt(nameof(this.Width), (int)this.Width);
            doc.SetString(nameof(this.Name), this.Name);
            doc.SetFloat(nameof(this.Height), this.Height);
            doc.SetString(nameof(this.StatusMessage), this.StatusMessage);
            doc.SetChannels("ads");

            return doc;
        }
    }
}
