/*
 * Holds the quantity a user has of one volume, stored within the owning user's document. Its Id
 * joins Type, UserId and the Volume string, which matches how User.AddUpdateVolume finds entries
 * by exact Volume text, so each user has at most one entry per volume string. The parameterless
 * constructor leaves UserId empty until it is set or loaded.
 */
using System;
using Couchbase.Lite;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.User;

namespace Elravan.Couchbase.User
{
    public class UserVolume : CouchbaseDocumentCreateModifyOwned<User>, IUserVolume
    {
        private Guid _userId;

        public UserVolume(User user)
          : base(user, "UserVolume")
        {
            if (user == null)
                return;
            UserId = user.RowId;
        }

        public UserVolume()
          : base(null, "UserVolume")
        {
        }

        /// <summary>
        /// Volume "12" for a user gives an Id of Type~&lt;user id&gt;~12; two entries differing
        /// only in letter case get different Ids.
        /// </summary>
        public override string Id => string.Format("{0}~{1}~{2}", Type, UserId, Volume);

        public Guid UserId
        {
            get
            {
                return _userId;
            }

            set
            {
                if (_userId == value)
                    return;
                SetProperty(ref _userId, value, nameof(UserId));
            }
        }

        public string Volume { get; set; }
        public int Quantity { get; set; }

        public override void FromDocument(IDictionaryObject doc, DatabaseBase database)
        {
            base.FromDocument(doc, database);
            Volume = doc.GetString(nameof(Volume));
            Quantity = doc.GetInt(nameof(Quantity));
        }

        public override MutableDocument ToDocument()
        {
            MutableDocument mutableDocument = base.ToDocument();
            // UserId is written here with the other fields; FromDocument reads only Volume and
            // Quantity after the base call.
            mutableDocument.SetGuid(nameof(UserId), UserId);
            mutableDocument.SetString(nameof(Volume), Volume);
            mutableDocument.SetInt(nameof(Quantity), Quantity);
            return mutableDocument;
        }
    }
}
