/*
 * Records one message presented to a user, with the time it was shown and an optional time it was
 * cleared, and stores it inside its owner's document. Its Id joins the type name, the owner's
 * RowId and MessageId, so each message has at most one entry per user.
 */
using System;
using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data.User;

namespace Elravan.Couchbase.User
{
    public class UserCommunication : CouchbaseDocumentOwned<User>, IUserCommunication
    {
        public UserCommunication(User owner)
          : base(owner, nameof(UserCommunication))
        {
        }

        public override string Id => $"{nameof(UserCommunication)}~{Owner.RowId}~{MessageId}";
        public Guid MessageId { get; set; }
        public DateTimeOffset PresentedOn { get; set; }
        public DateTimeOffset? ClearedOn { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            MessageId = doc.GetGuidRequired(nameof(MessageId));
            // PresentedOn is read as a required date, while ClearedOn stays null until a value is
            // stored.
            PresentedOn = doc.GetDate(nameof(PresentedOn));
            ClearedOn = doc.GetDateOptional(nameof(ClearedOn));
        }

        public override MutableDocument ToDocument()
        {
            MutableDocument mutableDocument = base.ToDocument();
            mutableDocument.SetGuid(nameof(MessageId), MessageId);
            mutableDocument.SetDate(nameof(PresentedOn), PresentedOn);
            mutableDocument.SetDate(nameof(ClearedOn), ClearedOn);
            return mutableDocument;
        }
    }
}
