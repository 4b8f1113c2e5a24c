/*
 * Links an owning user to a sub-user, with notes and an isolation flag, and is stored as part of
 * the owner's document. Its Id joins Type, the owner's UserId and SubUserId; SubUserId shares
 * storage with RowId, so setting one changes the other.
 */
using System;

using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.User;

namespace Elravan.Couchbase.User
{
    public class UserSubAccount : CouchbaseDocumentCreateModifyOwned<User>, IUserSubAccount
    {
        private Guid _userId;

        public UserSubAccount(User user)
          : base(user, "UserSubAccount")
        {
            // A null owner leaves UserId as Guid.Empty and the channels unset.
            if (user == null)
                return;
            UserId = user.RowId;
        }

        public override string Id => string.Format("{0}~{1}~{2}", Type, UserId, SubUserId);

        public Guid UserId
        {
            get
            {
                return _userId;
            }

            protected set
            {
                // The early return keeps channels from being rebuilt when the value is the same;
                // on a change, the record moves to the owner's channel.
                if (_userId == value)
                    return;
                SetProperty(ref _userId, value, nameof(UserId));
                channels = new string[1] { value.ToChannel() };
            }
        }

        public Guid SubUserId
        {
            get
            {
                return RowId;
            }

            set
            {
                RowId = value;
            }
        }

        public string Notes { get; set; }
        public bool IsIsolated { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            Notes = doc.GetString(nameof(Notes));
            IsIsolated = doc.GetBoolean(nameof(IsIsolated));
        }

        public override MutableDocument ToDocument()
        {
            MutableDocument mutableDocument = base.ToDocument();
            mutableDocument.SetString(nameof(Notes), Notes);
            mutableDocument.SetBoolean(nameof(IsIsolated), IsIsolated);
            return mutableDocument;
        }
    }
}
