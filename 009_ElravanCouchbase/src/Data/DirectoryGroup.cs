using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using System.ComponentModel.DataAnnotations;

namespace Elravan.Couchbase.Data
{
    public class DirectoryGroup : CouchbaseEBookDataDocument, IDirectoryGroup
    {
        public DirectoryGroup()
            : base("DirectoryGroup")
        {
        }

        /// <summary>
        /// AllowEmptyStrings = false makes validation reject an empty name as well as a null one.
        /// </summary>
        [Required(AllowEmptyStrings =false, ErrorMessage = "Group name is required.")]
        [StringLength(Length100)]
        public string GroupName { get; set; }

        [StringLength(Length100)]
        public string BookName { get; set; }

        [EnumDataType(typeof(DirectoryGroupCodes))]
        public DirectoryGroupCodes GroupCode { get; set; }

        public int DisplayOrder { get; set; }

        public bool IsActive { get; set; }

        [EnumDataType(typeof(Colors))]
        public Colors Color { get; set; }

        [EnumDataType(typeof(DirectoryGroupOptions))]
        public DirectoryGroupOptions Options { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            if (doc is null)
                return;

            this.GroupName = doc.GetString(nameof(this.GroupName));
            this.BookName = doc.GetString(nameof(this.BookName));
            // A missing key reads as 0 in Couchbase Lite, so the enum value falls back to whatever
            // member has the value 0.
            this.GroupCode = (DirectoryGroupCodes)doc.GetInt(nameof(this.GroupCode));
            this.DisplayOrder = doc.GetInt(nameof(this.DisplayOrder));
            this.IsActive = doc.GetBoolean(nameof(this.IsActive));
            this.Color = (Colors)doc.GetInt(nameof(this.Color));
            this.Options = (DirectoryGroupOptions)doc.GetInt(nameof(this.Options));

        }

        /// <summary>
        /// The key set must match FromDocument exactly; a property written here but not read there
        /// would be lost on reload.
        /// </summary>
        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            doc.SetString(nameof(this.GroupName), this.GroupName);
            doc.SetString(nameof(this.BookName), this.BookName);
            doc.SetInt(nameof(this.GroupCode), (int)this.GroupCode);
            doc.SetInt(nameof(this.DisplayOrder), this.DisplayOrder);
            doc.SetBoolean(nameof(this.IsActive), this.IsActive);
            doc.SetInt(nameof(this.Color), (int)this.Color);
            doc.SetInt(nameof(this.Options), (int)this.Options);

            return doc;
        }
    }
}
