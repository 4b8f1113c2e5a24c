using System.ComponentModel.DataAnnotations;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Couchbase.Lite;
using Elravan.API.Data;

namespace Elravan.Couchbase
{
    /// <summary>
    /// Base class for stored documents that carry no owner. The typeName is handed to the base,
    /// and the Type property declared here reads it from there.
    /// </summary>
    public class CouchbaseDocument : DocumentBase, IDataObject
    {
        /// <summary>
        /// Maximum lengths for the string-length attributes of the documents.
        /// </summary>
        protected const int Length5 = 5, Length20 = 20, Length30 = 30, Length50 = 50, Length100 = 100,
            Length125 = 125, Length150 = 150, Length255 = 255, Length750 = 750;

        protected CouchbaseDocument(string typeName) : base(typeName)
        {
        }

        #region Mobile Data
        
        /// <summary>
        /// Gets the busy message.
        /// </summary>
        /// <value>The busy message.</value>
        [JsonIgnore]
        public override string BusyMessage
        {
            get { return base.BusyMessage; }
            set { base.BusyMessage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool IsBusy
        {
            get { return base.IsBusy; }
            set { base.IsBusy = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can retry.
        /// </summary>
        /// <value><c>true</c> if this instance can retry; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool CanRetry
        {
            get { return base.CanRetry; }
            set { base.CanRetry = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show busy indicator].
        /// </summary>
        /// <value><c>true</c> if [show busy indicator]; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool ShowBusyIndicator
        {
            get { return base.ShowBusyIndicator; }
            set { base.ShowBusyIndicator = value; }
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        [JsonIgnore]
        public override string ErrorMessage
        {
            get { return base.ErrorMessage; }
            set { base.ErrorMessage = value;}
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set { base.IsSelected = value; }
        }
        
        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        [JsonIgnore]
        public string Error
        {
            get { return base.Error; }
            set { base.Error = value; }
        }
        #endregion 
        /// <summary>
        /// Gets the type of the ctype.
        /// </summary>
        /// <value>The type of the ctype.</value>
        [JsonIgnore]
        public new string Type => base.Type;
    }

    /// <summary>
    /// Base for e-book content documents. Every document it writes is tagged with the "data"
    /// channel.
    /// </summary>
    public class CouchbaseEBookDataDocument : CouchbaseDocument
    {
        protected CouchbaseEBookDataDocument(string typeName) : base(typeName)
        {
        }

        public override MutableDocument ToDocument()
        {
            // The base builds the document first, so any channels it already set are kept and only
            // extended.
            var doc = base.ToDocument();
            var channels = doc.GetArray("channels");
            // With no channels array at all, the document gets exactly one channel, "data".
            if (channels == null)
                doc.SetChannels(new[] {"data"});
            else
            {
                var found = false;
                foreach (var tagObject in channels)
                {
                    // Compares each element by Equals, so only an element equal to the string
                    // "data" counts as a match. The loop stops at the first match.
                    if (tagObject.Equals("data"))
                    {
                        found = true;
                        break;
                    }
                }

                // Adds "data" only when it is missing, so saving the same document repeatedly
                // never duplicates the channel.
                if (!found)
                    channels.AddString("data");
            }

            return doc;
        }
    }

    /// <summary>
    /// Class CouchbaseDocumentOwned.
    /// Implements the <see cref="DocumentBaseOwned{O}" />
    /// </summary>
    /// <typeparam name="O">The type of the t owner.</typeparam>
    /// <seealso cref="DocumentBaseOwned{O}" />
    public class CouchbaseDocumentOwned<O> : DocumentBaseOwned<O>
        where O : DocumentBase
    {
        /// <summary>
        /// Owned documents pass their owner to the base. Owner is read-only here, so the owner is
        /// fixed once the object is constructed.
        /// </summary>
        protected CouchbaseDocumentOwned(O owner, string typeName) : base(owner, typeName)
        {
        }
        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>The owner.</value>
        [JsonIgnore]
        public override O Owner
        {
            // The override adds JsonIgnore so the owner is not serialized with the owned document;
            // this also keeps the parent from being written again inside the child.
            get { return base.Owner; }
        }

        /// <summary>
        /// Gets the busy message.
        /// </summary>
        /// <value>The busy message.</value>
        [JsonIgnore]
        public override string BusyMessage
        {
            get { return base.BusyMessage; }
            set { base.BusyMessage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool IsBusy
        {
            get { return base.IsBusy; }
            set { base.IsBusy = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can retry.
        /// </summary>
        /// <value><c>true</c> if this instance can retry; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool CanRetry
        {
            get { return base.CanRetry; }
            set { base.CanRetry = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show busy indicator].
        /// </summary>
        /// <value><c>true</c> if [show busy indicator]; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool ShowBusyIndicator
        {
            get { return base.ShowBusyIndicator; }
            set { base.ShowBusyIndicator = value; }
        }

        /// <summary>
        /// Gets the type of the ctype.
        /// </summary>
        /// <value>The type of the ctype.</value>
        [JsonIgnore]
        public new string Type => base.Type;
    }

    /// <summary>
    /// Adds creation and modification audit fields to an unowned document. These fields are written
    /// to and read from the stored document by DocumentHelpers.
    /// </summary>
    public class CouchbaseDocumentCreateModify : CouchbaseDocument, IDataObjectCreateModify
    {
        protected CouchbaseDocumentCreateModify(string typeName) : base(typeName)
        {
        }

        #region Mobile Data
        /// <summary>
        /// Gets or sets the create date.
        /// </summary>
        /// <value>The create date.</value>
        [DataType(DataType.DateTime)]
        public System.DateTimeOffset CreateDate { get; set; }

        /// <summary>
        /// Gets or sets the create user id.
        /// </summary>
        /// <value>The create user id.</value>
        public System.Guid CreateUserId { get; set; }
        /// <summary>
        /// Gets or sets the modify date.
        /// </summary>
        /// <value>The modify date.</value>
        [DataType(DataType.DateTime)]
        public System.DateTimeOffset? ModifyDate { get; set; }

        /// <summary>
        /// Gets or sets the modify user id.
        /// </summary>
        /// <value>The modify user id.</value>
        public System.Guid? ModifyUserId { get; set; }
        #endregion

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            // The base fields are read first, and the audit fields are then read from the same
            // dictionary.
            base.FromDocument(doc, database);
            this.BaseFromDocument(doc);
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            // The audit fields are written into the document the base already built, so both sets
            // of fields end up in one document.
            this.BaseToDocument(doc);

            return doc;
        }
    }

    /// <summary>
    /// The owned counterpart of CouchbaseDocumentCreateModify. It uses the same audit fields and
    /// the same helper calls.
    /// </summary>
    public class CouchbaseDocumentCreateModifyOwned<O> : CouchbaseDocumentOwned<O>, IDataObjectCreateModify, IDataObject
        where O : DocumentBase
    {
        protected CouchbaseDocumentCreateModifyOwned(O owner, string typeName) : base(owner, typeName)
        {
        }

        #region Mobile Data
        /// <summary>
        /// Gets or sets the create date.
        /// </summary>
        /// <value>The create date.</value>
        [DataType(DataType.DateTime)]
        public System.DateTimeOffset CreateDate { get; set; }

        /// <summary>
        /// Gets or sets the create user id.
        /// </summary>
        /// <value>The create user id.</value>
        public System.Guid CreateUserId { get; set; }
        /// <summary>
        /// Gets or sets the modify date.
        /// </summary>
        /// <value>The modify date.</value>
        [DataType(DataType.DateTime)]
        public System.DateTimeOffset? ModifyDate { get; set; }

        /// <summary>
        /// Gets or sets the modify user id.
        /// </summary>
        /// <value>The modify user id.</value>
        public System.Guid? ModifyUserId { get; set; }
        #endregion

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            this.BaseFromDocument(doc);
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();

            this.BaseToDocument(doc);

            return doc;
        }
    }

    #region StaticClasses
    /// <summary>
    /// Shared read and write for audit fields, so the owned and unowned classes store them under
    /// the same keys. The keys come from nameof, so renaming a property changes its stored key.
    /// </summary>
    internal static class DocumentHelpers
    {
        internal static void BaseFromDocument(this IDataObjectCreateModify document, IDictionaryObject doc)
        {
            document.CreateDate = doc.GetDate(nameof(document.CreateDate));
            // CreateUserId is the only audit field read with a required getter, while the dates
            // and ModifyUserId use the plain getters.
            document.CreateUserId = doc.GetGuidRequired(nameof(document.CreateUserId));
            // ModifyDate and ModifyUserId are nullable to match documents that have never been
            // modified.
            document.ModifyDate = doc.GetDate(nameof(document.ModifyDate));
            document.ModifyUserId = doc.GetGuid(nameof(document.ModifyUserId));
        }

        internal static void BaseToDocument(this IDataObjectCreateModify document, MutableDocument doc)
        {
            doc.SetDate(nameof(document.CreateDate), document.CreateDate);
            doc.SetGuid(nameof(document.CreateUserId), document.CreateUserId);
            doc.SetDate(nameof(document.ModifyDate), document.ModifyDate);
            doc.SetGuid(nameof(document.ModifyUserId), document.ModifyUserId);
        }

    }
    #endregion
}
