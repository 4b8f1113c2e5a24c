using Couchbase.Lite;
using DorvaLix.Couchbase;
using Newtonsoft.Json;
using Elravan.API.Data;
using System;
using static DorvaLix.Couchbase.Extensions;

namespace Elravan.Couchbase.EBook
{
    public class Favorite : CouchbaseDocument, IFavorite
    {
        public Favorite() : base("Favorite") { }

        [JsonIgnore]
        public override string Id { get { return $"Favorite~{UserId}~{CardGuid}"; } }

        private Guid _userId;
        public Guid UserId
        {
            get { return _userId; }
            set
            {
                // Channels are rebuilt only when the value actually changes, and FromDocument
                // relies on this setter to restore the channels from the stored UserId.
                if (_userId != value)
                {
                    _userId = value;
                    channels = new string[] { _userId.ToChannel() };
                }
            }
        }
        [JsonIgnore]
        public Guid CardGuid { get { return RowId; } set { RowId = value; } }

        public bool IsUserCard { get; set; }

        public DateTimeOffset CreateDate { get; set; }
        [JsonIgnore]
        public ICard Listing { get; set; }


        #region Database methods

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            UserId = doc.GetGuidRequired(nameof(UserId));
            IsUserCard = doc.GetBoolean(nameof(IsUserCard));
            CreateDate = doc.GetDate(nameof(CreateDate));
        }

        public override MutableDocument ToDocument()
        {
            var doc = base.ToDocument();
            doc.SetGuid(nameof(UserId), UserId);
            doc.SetBoolean(nameof(IsUserCard), IsUserCard);
            doc.SetDate(nameof(CreateDate), CreateDate);
            doc.SetChannels(channels);
            return doc;
        }

        #endregion
    }
}
