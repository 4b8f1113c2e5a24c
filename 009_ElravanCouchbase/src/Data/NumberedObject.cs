using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using System;

namespace Elravan.Couchbase.Data
{
    public class NumberedObject : CouchbaseEBookDataDocument, INumberedObject
    {
		public NumberedObject()
			: base("NumberedObject")
		{
		}

        public Guid OwnerId { get; set; }

		public string ItemType { get; set; }

		public Guid ItemId { get; set; }

		public int Number { get; set; }

		public bool IsInUse { get; set; }

		public string Name { get; set; }

		public string Extra { get; set; }

        /// <summary>
        /// Because the Id comes from the owner and item, two objects with the same OwnerId and
        /// ItemId resolve to the same document; Number, Name and the other fields do not affect it.
        /// </summary>
        public override string Id => $"{Type}~{OwnerId}~{ItemId}"; 

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);

            if (doc == null)
                return;

			OwnerId = doc.GetGuidRequired("OwnerId");
			ItemType = doc.GetString("ItemType");
			ItemId = doc.GetGuidRequired("ItemId");
			Number = doc.GetInt("Number");
			IsInUse = doc.GetBoolean("IsInUse");
			Name = doc.GetString("Name");
			Extra = doc.GetString("Extra");
        }

        public override MutableDocument ToDocument()
        {
            MutableDocument doc = base.ToDocument();

            doc.SetString("OwnerId", OwnerId.ToString());
            doc.SetString("ItemType", ItemType);
            doc.SetGuid("ItemId", ItemId);
            doc.SetInt("Number", Number);
            doc.SetBoolean("IsInUse", IsInUse);
            doc.SetString("Name", Name);
            doc.SetString("Extra", Extra);

            return doc;
        }
    }
}
